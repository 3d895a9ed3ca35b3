// Device stand-in (the controller is not rebuilt): what a controller of the container family answers besides a relay's registers.
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace RelayDevice
{
    internal sealed partial class Relay
    {
        /// <summary>Holding registers of a controller's firmware version, which it is checked by before a program is written: an ASCII text.</summary>
        public const ushort FirmwareVersionRegister = 0xEF10;

        /// <summary>Files of a controller: its program (the program builder's file), the command that stops its logic, the one that restarts it, its firmware.</summary>
        public const ushort ProgramFile = 0xFFF0, StopFile = 0x5000, RebootFile = 0xDEAD, FirmwareFile = 0x90;

        /// <summary>The file that opens only with the controller's password (the program reads it to check one), and the one a new password is written to.</summary>
        public const ushort PasswordCheckFile = 1, PasswordFile = 0x10;

        private const int RecordLength = 64;

        private const string ProgramCodeEntry = "Logic.code";

        private bool _isController;
        private string _password = string.Empty;
        private int _programCrcParameterId;

        /// <summary>Whether the controller's logic runs: a written stop command stops it, a restart starts it again.</summary>
        public bool LogicRuns { get; private set; } = true;

        /// <summary>The files of the program the controller runs, unpacked from its program file when it restarted; empty before.</summary>
        public Dictionary<string, byte[]> ProgramEntries { get; } = new();

        /// <summary>
        /// A description whose family is of the container kind (<c>ContainersVer2System</c>) makes the relay a controller: it
        /// speaks Modbus only, so it has no parameters of the relays' exchange (DEV, VER), by which it would pass for a relay.
        /// </summary>
        private void DescribeController(XElement description, string version)
        {
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            var family = description.Element("DeviceFamily");
            if ((string?)family?.Attribute(xsi + "type") != "ContainersVer2System")
                return;
            _isController = true;
            _parameters.Clear();
            _programCrcParameterId = (int?)family!.Element("ProgramCrcParameterId") ?? 0;
            WriteText(FirmwareVersionRegister, version);
            SealPasswordCheck();
        }

        /// <summary>
        /// A controller acts on its command files: the stop file stops its logic, the restart file installs a firmware written
        /// before it and loads the program file.
        /// </summary>
        private void OnFileWritten(ushort file)
        {
            if (!_isController)
                return;
            if (file == StopFile)
                LogicRuns = false;
            else if (file == RebootFile)
            {
                InstallFirmware();
                Restart();
            }
            else if (file == PasswordFile && Open(Contents(PasswordFile)) is { } password)
            {
                // A new password, sealed with the old one: from now on files open with it, and the check file is sealed with it.
                _password = Encoding.GetEncoding(1251).GetString(password);
                SealPasswordCheck();
            }
        }

        /// <summary>Seals the check file with the controller's password, the empty one before any is set, so that only it opens the file.</summary>
        private void SealPasswordCheck()
        {
            var check = Seal(Encoding.ASCII.GetBytes(Name));
            _files[PasswordCheckFile] = Enumerable.Range(0, check.Length / RecordLength + 1).Select(i => check.Skip(i * RecordLength).Take(RecordLength).ToArray()).ToList();
        }

        /// <summary>
        /// A firmware file that opens with the password (as the shipped firmware.fw, a text that ends with its version) gives
        /// the controller its version; the file is taken once.
        /// </summary>
        private void InstallFirmware()
        {
            if (Open(Contents(FirmwareFile)) is not { Length: > 0 } firmware)
                return;
            _files.Remove(FirmwareFile);
            var version = Encoding.ASCII.GetString(firmware).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? string.Empty;
            WriteText(VersionRegister, version);
            WriteText(FirmwareVersionRegister, version);
        }

        private byte[] Contents(ushort file) => _files.TryGetValue(file, out var records) ? records.SelectMany(item => item).ToArray() : Array.Empty<byte>();

        /// <summary>
        /// Opens the program file with the controller's password and unpacks its entries (a name of 16-bit length, a length of
        /// 32 bits, the bytes); the CRC-32 of the program's code goes to the register that the logic container gives the
        /// parameter <c>ProgramCrcParameterId</c> of the description. The values of the containers' parameters become the
        /// parameters the controller answers in the relays' exchange (<see cref="KeepParameters"/>).
        /// </summary>
        private void Restart()
        {
            ProgramEntries.Clear();
            _parameters.Clear();
            LogicRuns = true;
            var program = Open(Contents(ProgramFile));
            using var reader = new BinaryReader(new MemoryStream(program ?? Array.Empty<byte>()));
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
                ProgramEntries[name] = reader.ReadBytes(reader.ReadInt32());
            }

            foreach (var container in ProgramEntries.Where(item => item.Key.EndsWith(".cnt")))
                KeepParameters(Items(container.Value).ToList());
            if (!ProgramEntries.TryGetValue(ProgramCodeEntry, out var code))
                return;
            var crc = Checksums.Crc32(code);
            foreach (var register in ProgramEntries.Where(item => item.Key.EndsWith(".cnt")).SelectMany(item => ParameterRegisters(item.Value, _programCrcParameterId)))
                WriteRegisters(register, new[] { (ushort)(crc >> 16), (ushort)crc });
        }

        /// <summary>The registers (MODBUS) of the DESCRIPTOR items of a container file whose id (M0x0d) is the given one.</summary>
        private static IEnumerable<int> ParameterRegisters(byte[] container, int parameterId)
        {
            var properties = new Dictionary<string, string>();
            foreach (var line in Encoding.UTF8.GetString(container).Split('\n').Select(item => item.Trim()))
            {
                var equals = line.IndexOf(" = ", StringComparison.Ordinal);
                if (equals > 0)
                    properties[line.Substring(0, equals)] = line.Substring(equals + 3);
                else if (line == "}" || line.StartsWith("DESCRIPTOR "))
                {
                    if (properties.TryGetValue("M0x0d", out var id) && Number(id) == parameterId && properties.TryGetValue("MODBUS", out var register))
                        yield return Number(register);
                    properties.Clear();
                }
            }
        }

        /// <summary>
        /// Keeps the value (DEFAULT) of each parameter of a container (a DESCRIPTOR that a NODE gives a PROPERTY) as a parameter
        /// of the relays' exchange, named by the container's name with the parameter's id (M0x0d) as its index: the value in
        /// the property's TYPE and SIZE (integers and enums high byte first, FLOAT in its four bytes).
        /// </summary>
        private void KeepParameters(List<(string Head, Dictionary<string, string> Properties)> container)
        {
            var name = container.Where(item => item.Head == "CONTAINER").Select(item => Value(item, "NAME")).FirstOrDefault();
            if (name == null)
                return;
            foreach (var node in container.Where(item => item.Head == "NODE"))
            {
                var descriptor = container.FirstOrDefault(item => item.Head == "DESCRIPTOR " + Value(node, "DESCRIPTOR"));
                var property = container.FirstOrDefault(item => item.Head == "PROPERTY " + Value(node, "PROPERTY"));
                if (descriptor.Head == null || property.Head == null || Value(descriptor, "M0x0d") is not { } id || Value(descriptor, "DEFAULT") is not { } value)
                    continue;
                var size = Number(Value(property, "SIZE") ?? "0");
                var bytes = Value(property, "TYPE") switch
                {
                    "UNSIGNED" or "SIGNED" => BitConverter.GetBytes(long.Parse(value)).Take(size).Reverse().ToArray(),
                    "ENUM" => BitConverter.GetBytes(long.Parse(value)).Take((size + 7) / 8).Reverse().ToArray(),
                    "FLOAT" => BitConverter.GetBytes(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture)).Reverse().ToArray(),
                    _ => null,
                };
                if (bytes != null)
                    WriteParameter(ParameterFrames.NameHash(name), Number(id), bytes);
            }
        }

        private static string? Value((string Head, Dictionary<string, string> Properties) item, string property) =>
            item.Properties.TryGetValue(property, out var value) ? value : null;

        /// <summary>The items of a container file (a head line, its properties between braces), each when it closes.</summary>
        private static IEnumerable<(string Head, Dictionary<string, string> Properties)> Items(byte[] container)
        {
            var open = new Stack<(string Head, Dictionary<string, string> Properties)>();
            var head = string.Empty;
            foreach (var line in Encoding.UTF8.GetString(container).Split('\n').Select(item => item.Trim()))
            {
                var equals = line.IndexOf(" = ", StringComparison.Ordinal);
                if (equals > 0 && open.Count > 0)
                    open.Peek().Properties[line.Substring(0, equals)] = line.Substring(equals + 3);
                else if (line == "{")
                    open.Push((head, new Dictionary<string, string>()));
                else if (line == "}" && open.Count > 0)
                    yield return open.Pop();
                else
                    head = line;
            }
        }

        private static int Number(string text) =>
            text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(text.Substring(2), 16) : int.Parse(text);

        /// <summary>
        /// A file as the program seals it with the password: DES with the key and vector of the password's MD5, the CRC-32 of
        /// the contents before them. Null when it does not open with the controller's password.
        /// </summary>
        private byte[]? Open(byte[] sealedData)
        {
            if (sealedData.Length == 0)
                return sealedData;
            using var des = CreateDes();
            try
            {
                using var decryptor = des.CreateDecryptor();
                var plain = decryptor.TransformFinalBlock(sealedData, 0, sealedData.Length);
                var contents = plain.Skip(4).ToArray();
                return plain.Length >= 4 && BitConverter.ToUInt32(plain, 0) == Checksums.Crc32(contents) ? contents : null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>Contents sealed with the controller's password, as <see cref="Open"/> opens them.</summary>
        private byte[] Seal(byte[] contents)
        {
            var plain = BitConverter.GetBytes(Checksums.Crc32(contents)).Concat(contents).ToArray();
            using var des = CreateDes();
            using var encryptor = des.CreateEncryptor();
            return encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }

        private DES CreateDes()
        {
            using var md5 = MD5.Create();
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_password));
            var des = DES.Create();
            des.Key = hash.Take(8).ToArray();
            des.IV = hash.Skip(8).Take(8).ToArray();
            return des;
        }
    }
}
