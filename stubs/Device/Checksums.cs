// Device stand-in (the relay is not rebuilt): the checksums of its protocols.
namespace RelayDevice
{
    internal static class Checksums
    {
        private static readonly uint[] Crc32Table = Enumerable.Range(0, 256).Select(i =>
        {
            var crc = (uint)i << 24;
            for (var bit = 0; bit < 8; bit++)
                crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            return crc;
        }).ToArray();

        /// <summary>Modbus CRC-16 (polynomial 0xA001 reflected, start 0xFFFF) of the first <paramref name="count"/> bytes.</summary>
        public static ushort Crc16(IList<byte> data, int count)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        /// <summary>The program hash: CRC-32, polynomial 0x04C11DB7 not reflected, start 0xFFFF_FFFF, no final xor.</summary>
        public static uint Crc32(IEnumerable<byte> data)
        {
            var crc = 0xFFFFFFFF;
            foreach (var b in data)
                crc = (crc << 8) ^ Crc32Table[((crc >> 24) ^ b) & 0xFF];
            return crc;
        }

        /// <summary>Appends the CRC-16, low byte first.</summary>
        public static byte[] WithCrc16(IEnumerable<byte> frame)
        {
            var bytes = frame.ToList();
            var crc = Crc16(bytes, bytes.Count);
            bytes.Add((byte)crc);
            bytes.Add((byte)(crc >> 8));
            return bytes.ToArray();
        }

        /// <summary>True when the last two bytes are the CRC-16 of the others.</summary>
        public static bool HasValidCrc16(IList<byte> frame)
        {
            if (frame.Count < 4)
                return false;
            var crc = Crc16(frame, frame.Count - 2);
            return frame[frame.Count - 2] == (byte)crc && frame[frame.Count - 1] == (byte)(crc >> 8);
        }
    }
}
