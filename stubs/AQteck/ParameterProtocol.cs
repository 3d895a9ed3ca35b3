// Stand-in for the transport library's parameter exchange with the relay on a serial line (AQteck.TransportLevel).
using System.Globalization;
using System.IO.Ports;
using System.Text;
using AQteck.TransportLevel.Converters;
using Modbus.IO;

namespace AQteck.TransportLevel
{
    public enum ReadWriteMode
    {
        Read,
        Write
    }

    /// <summary>
    /// Frames of the parameter exchange. A frame is '#', the upper-case hex digits of its bytes and a carriage return (13).
    /// The bytes are: device address; flags (bit 0 write, bit 1 indexed, bit 2 error); the parameter's hash, big-endian;
    /// the index, big-endian, when indexed; the value (for a write request, for a read answer) or, in an error answer, the
    /// error code; and the Modbus CRC-16 of all of them, low byte first.
    /// </summary>
    public sealed class OwenProtocol
    {
        /// <summary>
        /// The byte that ends a frame.
        /// </summary>
        public const byte EndByte = 13;

        private const byte WriteFlag = 1;
        private const byte IndexFlag = 2;
        private const byte ErrorFlag = 4;

        private uint _lastError;

        /// <summary>
        /// The error code of the last answer that <see cref="DecodeOutData"/> read; 0 after a good answer.
        /// </summary>
        public uint GetLastError()
        {
            return _lastError;
        }

        /// <summary>
        /// The request that reads the parameter or writes the text as its value.
        /// </summary>
        public IEnumerable<byte> CodeInData(ushort hash, string text, bool hasIndex, int index, int address,
            IValueConverter converter, ReadWriteMode mode)
        {
            var frame = new List<byte>
            {
                (byte)address,
                (byte)((mode == ReadWriteMode.Write ? WriteFlag : 0) | (hasIndex ? IndexFlag : 0)),
                (byte)(hash >> 8),
                (byte)hash
            };
            if (hasIndex)
            {
                frame.Add((byte)(index >> 8));
                frame.Add((byte)index);
            }
            if (mode == ReadWriteMode.Write)
                frame.AddRange(converter.ConvertFrom(text));
            return ToText(frame);
        }

        /// <summary>
        /// The value in the answer to a request for the parameter.
        /// </summary>
        /// <exception cref="InvalidOperationException">The device answered with an error code (kept for <see cref="GetLastError"/>).</exception>
        /// <exception cref="FormatException">The answer is not a frame, fails its CRC or is for another parameter.</exception>
        public IEnumerable<byte> DecodeOutData(IEnumerable<byte> data, ushort hash, bool hasIndex)
        {
            var frame = FromText(data.ToList());
            var flags = frame[1];
            if ((frame[2] << 8 | frame[3]) != hash)
                throw new FormatException("The answer is for another parameter.");
            var start = 4 + ((flags & IndexFlag) != 0 ? 2 : 0);
            var value = frame.Skip(start).Take(frame.Count - start - 2).ToArray();
            if ((flags & ErrorFlag) != 0)
            {
                _lastError = value.Length > 0 ? value[0] : uint.MaxValue;
                throw new InvalidOperationException($"The device answered with error {_lastError}.");
            }
            _lastError = 0;
            return value;
        }

        private static IEnumerable<byte> ToText(List<byte> frame)
        {
            var crc = ModbusRtuTransport.Crc16(frame.ToArray(), frame.Count);
            frame.Add((byte)crc);
            frame.Add((byte)(crc >> 8));
            var text = "#" + string.Concat(frame.Select(b => b.ToString("X2"))) + "\r";
            return Encoding.ASCII.GetBytes(text);
        }

        private static List<byte> FromText(IList<byte> data)
        {
            var text = Encoding.ASCII.GetString(data.ToArray()).Trim('\r', '\n');
            var start = text.IndexOf('#');
            if (start < 0 || (text.Length - start - 1) % 2 != 0 || text.Length - start - 1 < 12)
                throw new FormatException("The answer is not a frame.");
            var frame = new List<byte>();
            for (var i = start + 1; i < text.Length; i += 2)
                frame.Add(Convert.ToByte(text.Substring(i, 2), 16));
            var crc = ModbusRtuTransport.Crc16(frame.ToArray(), frame.Count - 2);
            if (frame[frame.Count - 2] != (byte)crc || frame[frame.Count - 1] != (byte)(crc >> 8))
                throw new FormatException("The answer fails its CRC.");
            return frame;
        }
    }

    /// <summary>
    /// Writes a request to the serial port, opening it when it is closed (a reboot's check of the device closes it), and
    /// reads the answer up to its end byte.
    /// </summary>
    public sealed class RequestResponseCommunication
    {
        private readonly SerialPort _port;

        public RequestResponseCommunication(SerialPort port)
        {
            _port = port;
        }

        /// <summary>
        /// The answer with its end byte; empty when none came within the port's read timeout.
        /// </summary>
        public IList<byte> Transmite(IEnumerable<byte> data, byte endByte)
        {
            var request = data.ToArray();
            if (!_port.IsOpen)
                _port.Open();
            _port.DiscardInBuffer();
            _port.Write(request, 0, request.Length);
            var answer = new List<byte>();
            try
            {
                int b;
                do
                {
                    b = _port.ReadByte();
                    if (b < 0)
                        return new List<byte>();
                    answer.Add((byte)b);
                }
                while (b != endByte);
            }
            catch (TimeoutException)
            {
                return new List<byte>();
            }
            return answer;
        }
    }
}

namespace AQteck.TransportLevel
{
    /// <summary>
    /// The type of the device's real-time clock parameter: its text is a date and time in the current culture; in a frame
    /// it is the seconds, minutes, hours, day, month and year within the century, one byte each.
    /// </summary>
    public sealed class TypeRealTime
    {
        private TypeRealTime()
        {
        }

        internal static byte[] ToBytes(string text)
        {
            var time = DateTime.Parse(text, CultureInfo.CurrentCulture);
            return new[] { (byte)time.Second, (byte)time.Minute, (byte)time.Hour, (byte)time.Day, (byte)time.Month, (byte)(time.Year % 100) };
        }

        internal static string FromBytes(byte[] data)
        {
            var time = new DateTime(2000 + data[5], data[4], data[3], data[2], data[1], data[0]);
            return time.ToString(CultureInfo.CurrentCulture);
        }
    }
}

namespace AQteck.TransportLevel.Converters
{
    /// <summary>
    /// Turns a parameter's value between its text and its bytes in a frame.
    /// </summary>
    public interface IValueConverter
    {
        IEnumerable<byte> ConvertFrom(string text);

        object ConvertTo(IEnumerable<byte> data);
    }

    /// <summary>
    /// The converters of the parameter types: integers big-endian in their own size, enums as their underlying integer,
    /// float as its IEEE bytes big-endian (its text with either decimal separator, as the program writes it: in the current
    /// culture, or as typed), string in code page 1251, void as no bytes, the clock as in <see cref="TypeRealTime"/>.
    /// </summary>
    public static class Converters
    {
        public static IValueConverter GetValueConverterByType(Type type)
        {
            if (type == typeof(void))
                return new ValueConverter(_ => Array.Empty<byte>(), _ => string.Empty);
            if (type == typeof(string))
                return new ValueConverter(t => Encoding.GetEncoding(1251).GetBytes(t), d => Encoding.GetEncoding(1251).GetString(d));
            if (type == typeof(TypeRealTime))
                return new ValueConverter(TypeRealTime.ToBytes, TypeRealTime.FromBytes);
            if (type == typeof(float))
                return new ValueConverter(
                    t => BitConverter.GetBytes(float.Parse(t.Replace(',', '.'), CultureInfo.InvariantCulture)).Reverse().ToArray(),
                    d => BitConverter.ToSingle(d.Reverse().ToArray(), 0));
            if (type.IsEnum)
            {
                // Read back as the number, the form the program writes and checks an enum parameter in.
                var integer = GetValueConverterByType(Enum.GetUnderlyingType(type));
                return new ValueConverter(
                    t => integer.ConvertFrom(Convert.ToInt64(Enum.Parse(type, t)).ToString(CultureInfo.InvariantCulture)).ToArray(),
                    integer.ConvertTo);
            }
            var size = System.Runtime.InteropServices.Marshal.SizeOf(type);
            return new ValueConverter(
                t => BigEndian(Convert.ToInt64(Convert.ChangeType(t, type, CultureInfo.InvariantCulture)), size),
                d => Convert.ChangeType(FromBigEndian(d, IsSigned(type)), type, CultureInfo.InvariantCulture));
        }

        private static bool IsSigned(Type type)
        {
            return type == typeof(sbyte) || type == typeof(short) || type == typeof(int) || type == typeof(long);
        }

        private static byte[] BigEndian(long value, int size)
        {
            var bytes = new byte[size];
            for (var i = size - 1; i >= 0; i--, value >>= 8)
                bytes[i] = (byte)value;
            return bytes;
        }

        private static long FromBigEndian(byte[] data, bool signed)
        {
            long value = signed && data.Length > 0 && (data[0] & 0x80) != 0 ? -1 : 0;
            foreach (var b in data)
                value = value << 8 | b;
            return value;
        }

        private sealed class ValueConverter : IValueConverter
        {
            private readonly Func<string, byte[]> _from;
            private readonly Func<byte[], object> _to;

            public ValueConverter(Func<string, byte[]> from, Func<byte[], object> to)
            {
                _from = from;
                _to = to;
            }

            public IEnumerable<byte> ConvertFrom(string text)
            {
                return _from(text);
            }

            public object ConvertTo(IEnumerable<byte> data)
            {
                return _to(data.ToArray());
            }
        }
    }
}
