// Stand-in for the maker's framework: the device clock read and set over Modbus (Owen.MxProtocolCommon, .Services).
using Modbus.Device;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.Services;

namespace Owen.MxProtocolCommon
{
    /// <summary>Reads and sets a device's clock.</summary>
    public interface IMxTimeService
    {
        Task<MxTime> GetTime(IModbusMaster master);

        Task SetTime(IModbusMaster master, MxTime time);
    }
}

namespace Owen.MxProtocolCommon.Services
{
    /// <summary>A device's local time and its offset from UTC.</summary>
    public sealed class MxTime
    {
        public MxTime(DateTime dateTime, TimeSpan timeZoneOffset)
        {
            DateTime = dateTime;
            TimeZoneOffset = timeZoneOffset;
        }

        public DateTime DateTime { get; }

        public TimeSpan TimeZoneOffset { get; }
    }

    /// <summary>
    /// The clock of a device with containers: the time as seconds since 2000-01-01 in one register pair, the zone as
    /// minutes in another; a write is taken by the device when the trigger register is set.
    /// </summary>
    public sealed class TimeServiceContainer30 : IMxTimeService
    {
        private static readonly DateTime Epoch = new(2000, 1, 1);

        private readonly ModbusConnection _connection;
        private readonly ushort _readRegister;
        private readonly ushort _writeRegister;
        private readonly ushort _zoneRegister;
        private readonly ushort _triggerRegister;
        private readonly int _writeSize;
        private readonly int _readSize;
        private readonly int _zoneSize;

        public TimeServiceContainer30(ModbusConnection connection, ushort readRegister, ushort writeRegister, ushort zoneRegister,
            ushort triggerRegister, int writeSize, int readSize, int zoneSize)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _readRegister = readRegister;
            _writeRegister = writeRegister;
            _zoneRegister = zoneRegister;
            _triggerRegister = triggerRegister;
            _writeSize = writeSize;
            _readSize = readSize;
            _zoneSize = zoneSize;
        }

        public async Task<MxTime> GetTime(IModbusMaster master)
        {
            var time = await _connection.ReadParameter(master, _readRegister, Registers(_readSize)).ConfigureAwait(false);
            var zone = await _connection.ReadParameter(master, _zoneRegister, Registers(_zoneSize)).ConfigureAwait(false);
            return new MxTime(Epoch.AddSeconds(ToNumber(time)), TimeSpan.FromMinutes((short)ToNumber(zone)));
        }

        public async Task SetTime(IModbusMaster master, MxTime time)
        {
            await _connection.WriteParameter(ToBytes((long)(time.DateTime - Epoch).TotalSeconds, _writeSize), master, _writeRegister).ConfigureAwait(false);
            await _connection.WriteParameter(ToBytes((long)time.TimeZoneOffset.TotalMinutes, _zoneSize), master, _zoneRegister).ConfigureAwait(false);
            await _connection.WriteParameter(ToBytes(1, 2), master, _triggerRegister).ConfigureAwait(false);
        }

        private static ushort Registers(int size) => (ushort)((size + 1) / 2);

        private static long ToNumber(byte[] bytes) => bytes.Aggregate(0L, (value, b) => (value << 8) | b);

        private static byte[] ToBytes(long value, int size)
        {
            var length = Registers(size) * 2;
            var bytes = new byte[length];
            for (var i = length - 1; i >= 0; i--, value >>= 8) bytes[i] = (byte)value;
            return bytes;
        }
    }
}
