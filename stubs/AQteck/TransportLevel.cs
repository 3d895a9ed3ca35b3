// Stand-in for the transport library's loader framing (AQteck.TransportLevel): frames to and from the device's boot loader.
namespace AQteck.TransportLevel
{
    /// <summary>
    /// Loader frames end with <see cref="EndByte"/>; inside a frame that byte and the escape byte are sent as the escape byte
    /// followed by 0x01 or 0x02. An answer starts with a status byte: 0 accepts, 1 refuses the loader versions (two big-endian
    /// UInt16 follow: the device's loader device version and loader version).
    /// </summary>
    public static class LoaderProtocol
    {
        /// <summary>
        /// The byte that ends a frame.
        /// </summary>
        public const byte EndByte = 0x55;

        private const byte Escape = 0x5A;
        private const byte Accepted = 0;
        private const byte VersionMismatch = 1;

        /// <summary>
        /// The data escaped and ended with <see cref="EndByte"/>.
        /// </summary>
        public static IEnumerable<byte> Encode(IEnumerable<byte> data)
        {
            foreach (var b in data)
            {
                if (b == EndByte || b == Escape)
                {
                    yield return Escape;
                    yield return b == EndByte ? (byte)1 : (byte)2;
                }
                else
                {
                    yield return b;
                }
            }
            yield return EndByte;
        }

        /// <summary>
        /// Checks the device's answer and returns what follows its status byte.
        /// </summary>
        /// <exception cref="LoaderProtocolException">The loader refuses: its versions do not fit.</exception>
        /// <exception cref="InvalidDataException">The answer is empty, badly escaped or has another status.</exception>
        public static byte[] Decode(IEnumerable<byte> frame)
        {
            var data = new List<byte>();
            using (var e = frame.GetEnumerator())
            {
                while (e.MoveNext() && e.Current != EndByte)
                {
                    if (e.Current != Escape)
                        data.Add(e.Current);
                    else if (e.MoveNext() && (e.Current == 1 || e.Current == 2))
                        data.Add(e.Current == 1 ? EndByte : Escape);
                    else
                        throw new InvalidResponseException("Bad escape in a loader frame.");
                }
            }

            if (data.Count == 0)
                throw new InvalidResponseException("Empty loader frame.");
            switch (data[0])
            {
                case Accepted:
                    return data.Skip(1).ToArray();
                case VersionMismatch when data.Count >= 5:
                    throw new LoaderProtocolException((ushort)(data[1] << 8 | data[2]), (ushort)(data[3] << 8 | data[4]));
                default:
                    throw new InvalidResponseException($"The loader answered with status {data[0]}.");
            }
        }
    }

    /// <summary>
    /// The device's answer is not a frame the protocol knows.
    /// </summary>
    public class InvalidResponseException : IOException
    {
        public InvalidResponseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The device's loader refused the data: its versions are those given.
    /// </summary>
    public class LoaderProtocolException : Exception
    {
        public LoaderProtocolException(ushort loaderDeviceVersion, ushort loaderVersion)
            : base($"Loader device version {loaderDeviceVersion}, loader version {loaderVersion}.")
        {
            LoaderDeviceVersion = loaderDeviceVersion;
            LoaderVersion = loaderVersion;
        }

        public ushort LoaderDeviceVersion { get; }

        public ushort LoaderVersion { get; }
    }
}
