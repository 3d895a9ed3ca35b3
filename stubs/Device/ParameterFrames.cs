// Device stand-in (the relay is not rebuilt): the parameter exchange on the serial line, '#', hex digits, carriage return.
using System.Text;

namespace RelayDevice
{
    /// <summary>
    /// A frame is '#', the upper-case hex digits of its bytes and a carriage return. Its bytes: device address; flags (bit 0
    /// write, bit 1 indexed, bit 2 error); the parameter's name hash, high byte first; the index when indexed; the value; the
    /// Modbus CRC-16, low byte first. Parameters are kept by hash and index; an unknown one is answered with error 40, and so is
    /// every request but the slot selector's while an empty extension slot is selected.
    /// </summary>
    internal static class ParameterFrames
    {
        private const byte WriteFlag = 1, IndexFlag = 2, ErrorFlag = 4;
        private const byte ParameterNotFound = 40;

        /// <summary>The answer to a request frame, or null when the frame is bad or for another device.</summary>
        public static byte[]? Answer(Relay relay, string text)
        {
            var frame = Parse(text);
            if (frame == null || frame[0] != relay.Address || !Checksums.HasValidCrc16(frame))
                return null;
            var flags = frame[1];
            var hash = (ushort)(frame[2] << 8 | frame[3]);
            var indexed = (flags & IndexFlag) != 0;
            var index = indexed ? frame[4] << 8 | frame[5] : -1;
            var value = frame.Skip(indexed ? 6 : 4).Take(frame.Count - (indexed ? 8 : 6)).ToArray();

            var answer = frame.Take(indexed ? 6 : 4).ToList();
            answer[1] = (byte)(flags & IndexFlag);
            lock (relay.Lock)
            {
                if (relay.ExchangeParameter(hash, index, (flags & WriteFlag) != 0 ? value : null) is { } stored)
                {
                    answer.AddRange(stored);
                }
                else
                {
                    answer[1] |= ErrorFlag;
                    answer.Add(ParameterNotFound);
                }
            }
            return Encoding.ASCII.GetBytes("#" + string.Concat(Checksums.WithCrc16(answer).Select(b => b.ToString("X2"))) + "\r");
        }

        /// <summary>
        /// The hash by which the device knows a parameter's name: up to four codes from the upper-cased name (a letter
        /// 2*(c-'A'+10), a digit 2*c, space 0x4E, '_' 0x4A, '-' 0x48, a '.' adds one to the code before it; unused codes
        /// 0x4E), each shifted left by one and its top seven bits run through the CRC with polynomial 0x8F57.
        /// </summary>
        public static ushort NameHash(string name)
        {
            var codes = new byte[] { 0x4E, 0x4E, 0x4E, 0x4E, 0 };
            var ind = 0;
            var chars = name.ToUpperInvariant();
            for (var i = 0; i < chars.Length && ind <= 4; i++)
            {
                var c = chars[i];
                if (c == '.' && i > 0)
                    codes[ind - 1]++;
                else if (c == ' ')
                    codes[ind++] = 0x4E;
                else if (c == '_')
                    codes[ind++] = 0x4A;
                else if (c == '-')
                    codes[ind++] = 0x48;
                else if (char.IsLetter(c))
                    codes[ind++] = (byte)(2 * (c - 'A' + 10));
                else if (char.IsDigit(c))
                    codes[ind++] = (byte)(2 * (c - '0'));
            }
            ushort crc = 0;
            for (var i = 0; i < 4; i++)
            {
                var value = (byte)(codes[i] << 1);
                for (var bit = 0; bit < 7; bit++, value <<= 1)
                    crc = ((value ^ (crc >> 8)) & 0x80) != 0 ? (ushort)((crc << 1) ^ 0x8F57) : (ushort)(crc << 1);
            }
            return crc;
        }

        private static List<byte>? Parse(string text)
        {
            text = text.Trim('\r', '\n');
            if (!text.StartsWith("#", StringComparison.Ordinal) || (text.Length - 1) % 2 != 0 || text.Length < 13)
                return null;
            try
            {
                return Enumerable.Range(0, (text.Length - 1) / 2).Select(i => Convert.ToByte(text.Substring(1 + 2 * i, 2), 16)).ToList();
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
