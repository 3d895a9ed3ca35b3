// Device stand-in (the relay is not rebuilt): what the relay keeps in memory — registers, files, parameters and its program.
using System.Text;
using System.Xml.Linq;

namespace RelayDevice
{
    /// <summary>
    /// The relay's memory. Every line (serial or TCP) works on the same instance under its lock.
    /// </summary>
    internal sealed partial class Relay
    {
        /// <summary>Holding registers of the device's name, firmware version and serial number: 16 registers each, an ASCII text.</summary>
        public const ushort NameRegister = 0xF000, VersionRegister = 0xF010, SerialNumberRegister = 0xF084;

        /// <summary>Holding registers of the firmware version and name of the module in slot 1 and in slot 2: 4 registers each, an ASCII text.</summary>
        private static readonly ushort[][] SlotRegisters = { new ushort[] { 0x1790, 0x1798 }, new ushort[] { 0x17B0, 0x17B8 } };

        private static readonly DateTime ClockEpoch = new(2000, 1, 1);

        /// <summary>The parameter by which the serial line selects the device that answers: 0 the relay, N the module in slot N.</summary>
        private static readonly ushort SlotSelector = ParameterFrames.NameHash("d.sel");

        private readonly ushort[] _registers = new ushort[0x10000];
        private readonly Dictionary<ushort, List<byte[]>> _files = new();
        private readonly Dictionary<(ushort Hash, int Index), byte[]> _parameters = new();
        private readonly List<byte> _programImage = new();
        private readonly Dictionary<int, Dictionary<(ushort Hash, int Index), byte[]>> _modules = new();
        private TimeSpan _clockOffset;

        public Relay(string name, string version, string serialNumber, byte address, int analogInputs = 0, int analogOutputs = 0)
        {
            Name = name;
            Address = address;
            WriteText(NameRegister, name);
            WriteText(VersionRegister, version);
            WriteText(SerialNumberRegister, serialNumber);
            var codePage = Encoding.GetEncoding(1251);
            _parameters[(ParameterFrames.NameHash("DEV"), -1)] = codePage.GetBytes(name);
            _parameters[(ParameterFrames.NameHash("VER"), -1)] = codePage.GetBytes(version);
            // The group and number (DEV at 1 and 2) and the version (VER at 1) of the algorithm: none yet, a space as the program writes none.
            foreach (var (parameter, index) in new[] { ("DEV", 1), ("DEV", 2), ("VER", 1) })
                _parameters[(ParameterFrames.NameHash(parameter), index)] = codePage.GetBytes(" ");
            // The cycle time (cycl, hundredths of a millisecond): it runs no program, so its cycle is a plain 1 ms.
            _parameters[(ParameterFrames.NameHash("cycl"), -1)] = new byte[] { 0, 100 };
            Debug = new OnlineDebug(this);
            Inputs = new AnalogInputs(analogInputs, (parameter, index) => ReadParameter(ParameterFrames.NameHash(parameter), index),
                (parameter, index, value) => WriteParameter(ParameterFrames.NameHash(parameter), index, value));
            // Each analog output's type (pou: 1, analog) and the coefficients of its converter (dac.a 1, dac.b 0).
            for (var i = 0; i < analogOutputs; i++)
            {
                WriteParameter(ParameterFrames.NameHash("pou"), i, new byte[] { 0, 0, 0, 1 });
                WriteParameter(ParameterFrames.NameHash("dac.a"), i, BitConverter.GetBytes(1f).Reverse().ToArray());
                WriteParameter(ParameterFrames.NameHash("dac.b"), i, new byte[4]);
            }
        }

        public object Lock { get; } = new();

        public string Name { get; }

        /// <summary>Slave address on the serial line (the program's default is 16).</summary>
        public byte Address { get; }

        public OnlineDebug Debug { get; }

        public AnalogInputs Inputs { get; }

        /// <summary>Registers of the clock (read, write, zone, trigger), or null when the device has none.</summary>
        public ushort[]? ClockRegisters { get; set; }

        /// <summary>
        /// A relay described by a device-description file (<c>*.tag</c>): its name is the file's <c>Dev</c>, its analog inputs
        /// and outputs the pins of type Analog.
        /// </summary>
        public static Relay FromDescription(string tagPath, string version, string serialNumber, byte address)
        {
            var root = XDocument.Load(tagPath).Root;
            var dev = root?.Element("Dev")?.Value;
            if (string.IsNullOrEmpty(dev))
                throw new InvalidDataException($"{tagPath} names no device (Dev).");
            int AnalogPins(string pins) => root!.Element(pins)?.Elements("InOutDescription").Count(pin => pin.Element("PinType")?.Value == "Analog") ?? 0;
            var relay = new Relay(dev!, version, serialNumber, address, AnalogPins("InputDescriptions"), AnalogPins("OutputDescriptions"));
            relay.DescribeController(root!, version);
            return relay;
        }

        public ushort[] ReadRegisters(int start, int count)
        {
            UpdateClock(start, count);
            return _registers.Skip(start).Take(count).ToArray();
        }

        public void WriteRegisters(int start, IReadOnlyList<ushort> values)
        {
            for (var i = 0; i < values.Count; i++)
                _registers[start + i] = values[i];
            var clock = ClockRegisters;
            if (clock != null && start <= clock[3] && clock[3] < start + values.Count && _registers[clock[3]] != 0)
            {
                // The trigger sets the clock to the time in the write registers; the device clears it once taken.
                _clockOffset = ClockEpoch.AddSeconds((uint)(_registers[clock[1]] << 16 | _registers[clock[1] + 1])) - DateTime.Now;
                _registers[clock[3]] = 0;
            }
        }

        /// <summary>The record of the file; empty past the file's end or when there is no such file.</summary>
        public byte[] ReadFileRecord(ushort file, int record) =>
            _files.TryGetValue(file, out var records) && record < records.Count ? records[record] : Array.Empty<byte>();

        /// <summary>
        /// Writes a record: record 0 starts the file anew, a later record replaces the file from there on.
        /// </summary>
        /// <returns>False when the record would leave a gap.</returns>
        public bool WriteFileRecord(ushort file, int record, byte[] data)
        {
            if (!_files.TryGetValue(file, out var records) || record == 0)
                _files[file] = records = new List<byte[]>();
            if (record > records.Count)
                return false;
            records.RemoveRange(record, records.Count - record);
            records.Add(data);
            OnFileWritten(file);
            return true;
        }

        public byte[]? ReadParameter(ushort hash, int index) =>
            Inputs?.Read(hash, index) ?? (_parameters.TryGetValue((hash, index), out var value) ? value : null);

        public void WriteParameter(ushort hash, int index, byte[] value) => _parameters[(hash, index)] = value;

        /// <summary>
        /// Puts an extension module in a slot (from 1): selected on the serial line, it answers its name and version (DEV and
        /// VER); over Modbus, they are in the slot's registers.
        /// </summary>
        public void PutModule(int slot, string name, string version)
        {
            var codePage = Encoding.GetEncoding(1251);
            _modules[slot] = new Dictionary<(ushort Hash, int Index), byte[]>
            {
                [(ParameterFrames.NameHash("DEV"), -1)] = codePage.GetBytes(name),
                [(ParameterFrames.NameHash("VER"), -1)] = codePage.GetBytes(version)
            };
            WriteText(SlotRegisters[slot - 1][0], version, 4);
            WriteText(SlotRegisters[slot - 1][1], name, 4);
        }

        /// <summary>
        /// A read (<paramref name="written"/> null) or write of a parameter on the serial line, answered by the device that the
        /// slot selector points at: the relay (slot 0; a write of the selector always) or the module in the slot, which knows
        /// only its own parameters. For an empty slot the relay answers a read of the selector and nothing else.
        /// </summary>
        /// <returns>The value read or written; null when the device has no such parameter or there is no device.</returns>
        public byte[]? ExchangeParameter(ushort hash, int index, byte[]? written)
        {
            var slot = ReadParameter(SlotSelector, -1)?.Aggregate(0, (number, b) => number << 8 | b) ?? 0;
            if (slot == 0 || hash == SlotSelector && (written != null || !_modules.ContainsKey(slot)))
            {
                if (written == null)
                    return ReadParameter(hash, index);
                WriteParameter(hash, index, written);
                return written;
            }
            if (!_modules.TryGetValue(slot, out var module))
                return null;
            if (written != null)
                return module[(hash, index)] = written;
            return module.TryGetValue((hash, index), out var value) ? value : null;
        }

        /// <summary>
        /// Puts a frame of the program written by the loader in its place; frame 0 starts a new program.
        /// </summary>
        public void WriteProgramFrame(int frameNumber, byte[] data)
        {
            var offset = frameNumber * data.Length;
            if (frameNumber == 0)
                _programImage.Clear();
            while (_programImage.Count < offset + data.Length)
                _programImage.Add(0xFF);
            for (var i = 0; i < data.Length; i++)
                _programImage[offset + i] = data[i];
            Debug.Reset();
        }

        /// <summary>
        /// The code of the program in memory: the image starts with the code's length (four bytes, low first); null when
        /// no whole program is there.
        /// </summary>
        public byte[]? GetProgramCode()
        {
            if (_programImage.Count < 4)
                return null;
            var length = BitConverter.ToInt32(_programImage.Take(4).ToArray(), 0);
            return length >= 0 && 4 + length <= _programImage.Count ? _programImage.Skip(4).Take(length).ToArray() : null;
        }

        private void WriteText(ushort register, string text, int count = 16)
        {
            var bytes = new byte[2 * count];
            var ascii = Encoding.ASCII.GetBytes(text);
            Array.Copy(ascii, bytes, Math.Min(ascii.Length, bytes.Length));
            for (var i = 0; i < count; i++)
                _registers[register + i] = (ushort)(bytes[2 * i] << 8 | bytes[2 * i + 1]);
        }

        /// <summary>Puts the running time, seconds since 2000-01-01, in the clock's read registers when they are read.</summary>
        private void UpdateClock(int start, int count)
        {
            var clock = ClockRegisters;
            if (clock == null || clock[0] + 1 < start || clock[0] >= start + count)
                return;
            var seconds = (uint)(DateTime.Now + _clockOffset - ClockEpoch).TotalSeconds;
            _registers[clock[0]] = (ushort)(seconds >> 16);
            _registers[clock[0] + 1] = (ushort)seconds;
        }
    }
}
