// Stand-in for the maker's framework: reading and writing a device's registers and files over Modbus (Owen.MxProtocolCommon.Connections).
using Modbus;
using Modbus.Device;
using Modbus.Message;
using Owen.MxProtocolCommon.Cryptography;
using Owen.MxProtocolCommon.DataConverters;

namespace Owen.MxProtocolCommon.Connections
{
    /// <summary>Reads and writes a device's parameters: runs of holding registers.</summary>
    public interface IModbusConnection
    {
        Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort registersCount, CancellationToken token = default);

        Task<TValue> ReadParameter<TValue>(IModbusMaster master, ushort register, ushort registersCount, IModbusValueConverter<TValue> converter,
            CancellationToken token = default);

        Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default);

        Task WriteParameter<TValue>(TValue data, IModbusMaster master, ushort register, IModbusValueConverter<TValue> converter,
            CancellationToken token = default);
    }

    /// <summary>
    /// Talks to one slave: parameters with functions 3 (read holding registers) and 16 (write multiple registers),
    /// files with functions 20 and 21 (read and write file record), their contents sealed with the password.
    /// </summary>
    public class ModbusConnection : IModbusConnection
    {
        private const int MaxRegistersPerRequest = 120;
        private const int RecordLength = 64;

        private readonly byte _slaveAddress;
        private readonly ICrypter _crypter;

        public ModbusConnection(byte slaveAddress, ICrypter crypter)
        {
            _slaveAddress = slaveAddress;
            _crypter = crypter ?? throw new ArgumentNullException(nameof(crypter));
        }

        public Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort registersCount, CancellationToken token = default) =>
            Task.Run(() =>
            {
                var result = new List<byte>();
                for (var offset = 0; offset < registersCount; offset += MaxRegistersPerRequest)
                {
                    token.ThrowIfCancellationRequested();
                    var count = (ushort)Math.Min(MaxRegistersPerRequest, registersCount - offset);
                    var request = new ModbusRequest(_slaveAddress, 3, Word(register + offset).Concat(Word(count)).ToArray());
                    var response = master.ExecuteCustomMessage<ModbusResponse>(request);
                    var data = response.ProtocolDataUnit;
                    if (data.Length < 2 || data[1] != count * 2) throw new SlaveException("The answer has a wrong length.");
                    result.AddRange(data.Skip(2).Take(count * 2));
                }

                return result.ToArray();
            }, token);

        public async Task<TValue> ReadParameter<TValue>(IModbusMaster master, ushort register, ushort registersCount, IModbusValueConverter<TValue> converter,
            CancellationToken token = default) =>
            converter.Convert(await ReadParameter(master, register, registersCount, token).ConfigureAwait(false));

        public Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default) =>
            Task.Run(() =>
            {
                var bytes = data.Length % 2 == 0 ? data : data.Concat(new byte[1]).ToArray();
                for (var offset = 0; offset < bytes.Length; offset += MaxRegistersPerRequest * 2)
                {
                    token.ThrowIfCancellationRequested();
                    var chunk = bytes.Skip(offset).Take(MaxRegistersPerRequest * 2).ToArray();
                    var pdu = Word(register + offset / 2).Concat(Word(chunk.Length / 2)).Concat(new[] { (byte)chunk.Length }).Concat(chunk).ToArray();
                    master.ExecuteCustomMessage<ModbusResponse>(new ModbusRequest(_slaveAddress, 16, pdu));
                }
            }, token);

        public Task WriteParameter<TValue>(TValue data, IModbusMaster master, ushort register, IModbusValueConverter<TValue> converter,
            CancellationToken token = default) =>
            WriteParameter(converter.ConvertBack(data), master, register, token);

        /// <summary>Reads a file record by record and opens it with the password; a wrong password throws <see cref="System.Security.Cryptography.CryptographicException"/>.</summary>
        public Task<byte[]> ReadFile(IModbusMaster master, ushort fileNumber, string password, CancellationToken token = default) =>
            Task.Run(() =>
            {
                var content = new List<byte>();
                for (ushort record = 0; ; record++)
                {
                    token.ThrowIfCancellationRequested();
                    var pdu = new byte[] { 7, 6 }.Concat(Word(fileNumber)).Concat(Word(record)).Concat(Word(RecordLength / 2)).ToArray();
                    var data = master.ExecuteCustomMessage<ModbusResponse>(new ModbusRequest(_slaveAddress, 20, pdu)).ProtocolDataUnit;
                    // function, response length, sub-response length, reference type, data
                    var length = data.Length > 2 ? data[2] - 1 : 0;
                    content.AddRange(data.Skip(4).Take(length));
                    if (length < RecordLength) break;
                }

                return _crypter.Decrypt(content.ToArray(), password);
            }, token);

        /// <summary>Seals the data with the password and writes it as the file's records, reporting the percentage written.</summary>
        public Task WriteFile(byte[] data, IModbusMaster master, ushort fileNumber, string password, CancellationToken token, Action<int> progressReporter) =>
            Task.Run(() =>
            {
                var sealedData = _crypter.Encrypt(data, password);
                var records = sealedData.Length / RecordLength + 1;
                for (var record = 0; record < records; record++)
                {
                    token.ThrowIfCancellationRequested();
                    var chunk = sealedData.Skip(record * RecordLength).Take(RecordLength).ToArray();
                    var padded = chunk.Length % 2 == 0 ? chunk : chunk.Concat(new byte[1]).ToArray();
                    var subRequest = new byte[] { 6 }.Concat(Word(fileNumber)).Concat(Word(record)).Concat(Word(padded.Length / 2)).Concat(padded).ToArray();
                    // The byte count carries the true length of the last record; the padding byte is not part of the file.
                    var pdu = new[] { (byte)(subRequest.Length - (padded.Length - chunk.Length)) }.Concat(subRequest).ToArray();
                    master.ExecuteCustomMessage<ModbusResponse>(new ModbusRequest(_slaveAddress, 21, pdu));
                    progressReporter?.Invoke((record + 1) * 100 / records);
                }
            }, token);

        private static byte[] Word(int value) => new[] { (byte)(value >> 8), (byte)value };
    }

    /// <summary>A request: slave address, function code and the rest of the PDU.</summary>
    internal sealed class ModbusRequest : IModbusMessage
    {
        private readonly byte[] _data;

        public ModbusRequest(byte slaveAddress, byte functionCode, byte[] data)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            _data = data;
        }

        public byte FunctionCode { get; set; }

        public byte SlaveAddress { get; set; }

        public byte[] MessageFrame => new[] { SlaveAddress }.Concat(ProtocolDataUnit).ToArray();

        public byte[] ProtocolDataUnit => new[] { FunctionCode }.Concat(_data).ToArray();

        public ushort TransactionId { get; set; }

        public void Initialize(byte[] frame) => throw new NotSupportedException();
    }

    /// <summary>An answer as it came: the PDU is kept whole.</summary>
    internal sealed class ModbusResponse : IModbusMessage
    {
        public byte FunctionCode { get; set; }

        public byte SlaveAddress { get; set; }

        public byte[] MessageFrame { get; private set; } = Array.Empty<byte>();

        public byte[] ProtocolDataUnit { get; private set; } = Array.Empty<byte>();

        public ushort TransactionId { get; set; }

        public void Initialize(byte[] frame)
        {
            if (frame == null || frame.Length < 2) throw new SlaveException("The answer is too short.");
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            if ((FunctionCode & 0x80) != 0) throw new SlaveException($"The slave answered with exception {(frame.Length > 2 ? frame[2] : 0)}.");
            MessageFrame = frame;
            ProtocolDataUnit = frame.Skip(1).ToArray();
        }
    }
}
