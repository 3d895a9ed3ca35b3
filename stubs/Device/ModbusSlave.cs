// Device stand-in (the relay is not rebuilt): the Modbus functions the relay answers, on either line.
namespace RelayDevice
{
    /// <summary>
    /// Functions 3 and 16 on the holding registers, 20 and 21 on the file records (reference type 6) and 0x41, which carries
    /// the on-line debugging commands behind a two-byte length, high byte first. An error is a Modbus exception response.
    /// </summary>
    internal static class ModbusSlave
    {
        private const byte ReadHoldingRegisters = 3, WriteMultipleRegisters = 16, ReadFileRecord = 20, WriteFileRecord = 21, OnlineDebug = 0x41;
        private const byte IllegalFunction = 1, IllegalDataAddress = 2, IllegalDataValue = 3;
        private const byte FileReference = 6;

        /// <summary>The response PDU to a request PDU.</summary>
        public static byte[] Answer(Relay relay, byte[] pdu)
        {
            lock (relay.Lock)
            {
                try
                {
                    return pdu[0] switch
                    {
                        ReadHoldingRegisters => ReadRegisters(relay, pdu),
                        WriteMultipleRegisters => WriteRegisters(relay, pdu),
                        ReadFileRecord => ReadFile(relay, pdu),
                        WriteFileRecord => WriteFile(relay, pdu),
                        OnlineDebug => Debug(relay, pdu),
                        _ => Exception(pdu[0], IllegalFunction)
                    };
                }
                catch (IndexOutOfRangeException)
                {
                    return Exception(pdu[0], IllegalDataValue);
                }
            }
        }

        private static byte[] ReadRegisters(Relay relay, byte[] pdu)
        {
            int start = Word(pdu, 1), count = Word(pdu, 3);
            if (count < 1 || count > 125)
                return Exception(pdu[0], IllegalDataValue);
            if (start + count > 0x10000)
                return Exception(pdu[0], IllegalDataAddress);
            var values = relay.ReadRegisters(start, count);
            return new[] { pdu[0], (byte)(count * 2) }.Concat(values.SelectMany(v => new[] { (byte)(v >> 8), (byte)v })).ToArray();
        }

        private static byte[] WriteRegisters(Relay relay, byte[] pdu)
        {
            int start = Word(pdu, 1), count = Word(pdu, 3);
            if (count < 1 || count > 123 || pdu[5] != count * 2 || pdu.Length < 6 + count * 2)
                return Exception(pdu[0], IllegalDataValue);
            if (start + count > 0x10000)
                return Exception(pdu[0], IllegalDataAddress);
            relay.WriteRegisters(start, Enumerable.Range(0, count).Select(i => (ushort)Word(pdu, 6 + 2 * i)).ToList());
            return pdu.Take(5).ToArray();
        }

        /// <summary>Sub-requests of seven bytes: reference type, file, record, length in registers.</summary>
        private static byte[] ReadFile(Relay relay, byte[] pdu)
        {
            var answer = new List<byte>();
            for (var i = 2; i < 2 + pdu[1]; i += 7)
            {
                if (pdu[i] != FileReference)
                    return Exception(pdu[0], IllegalDataAddress);
                var record = relay.ReadFileRecord((ushort)Word(pdu, i + 1), Word(pdu, i + 3)).Take(Word(pdu, i + 5) * 2).ToArray();
                answer.Add((byte)(record.Length + 1));
                answer.Add(FileReference);
                answer.AddRange(record);
            }
            return new[] { pdu[0], (byte)answer.Count }.Concat(answer).ToArray();
        }

        /// <summary>
        /// One sub-request: reference type, file, record, length in registers and the data. The byte count of the request
        /// tells the true length of the data, which may be one byte short of the registers.
        /// </summary>
        private static byte[] WriteFile(Relay relay, byte[] pdu)
        {
            if (pdu[2] != FileReference || pdu[1] < 7)
                return Exception(pdu[0], IllegalDataAddress);
            var data = pdu.Skip(9).Take(pdu[1] - 7).ToArray();
            if (!relay.WriteFileRecord((ushort)Word(pdu, 3), Word(pdu, 5), data))
                return Exception(pdu[0], IllegalDataAddress);
            return pdu.Take(2 + pdu[1]).ToArray();
        }

        private static byte[] Debug(Relay relay, byte[] pdu)
        {
            var answer = relay.Debug.Answer(pdu.Skip(3).Take(Word(pdu, 1)).ToArray());
            return new[] { pdu[0], (byte)(answer.Length >> 8), (byte)answer.Length }.Concat(answer).ToArray();
        }

        private static int Word(byte[] pdu, int offset) => pdu[offset] << 8 | pdu[offset + 1];

        private static byte[] Exception(byte function, byte code) => new[] { (byte)(function | 0x80), code };
    }
}
