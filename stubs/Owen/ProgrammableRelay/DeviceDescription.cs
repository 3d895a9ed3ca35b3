// Stand-in for the maker's framework: the description of a device, loaded from a device-description file (Owen.ProgrammableRelay).
using System.IO;
using System.Xml.Serialization;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay.Containers;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay.Series200;

namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// What the program knows of one device: its names, family, memory, inputs and outputs and the blocks it runs.
    /// Device-description files (<c>*.tag</c>) hold it as XML with the root element <c>DeviceDescription</c>, every property an
    /// element, the family's kind in <c>xsi:type</c>.
    /// </summary>
    [Serializable]
    [XmlRoot("DeviceDescription")]
    [XmlInclude(typeof(ContainersVer2.InputOutputDescriptions.InputOutputDescription))]
    public class DeviceDescription
    {
        private static readonly XmlSerializer Serializer = new(typeof(DeviceDescription));

        public string Name { get; set; }

        /// <summary>Device identifier, the value of its DEV parameter.</summary>
        public string Dev { get; set; }

        public int Id { get; set; }

        public string GroupName { get; set; }

        /// <summary>Name of the device's picture in its package.</summary>
        public string Image { get; set; }

        public string HomePage { get; set; }

        public string RebootDeviceStrategy { get; set; }

        /// <summary>Full name of the type that makes the device's inputs and outputs, or null for the default.</summary>
        public string DeviceInputOutputFactory { get; set; }

        public int CodePage { get; set; } = 1251;

        public ushort LoaderVersion { get; set; }

        public ushort LoaderDeviceVersion { get; set; }

        public uint ExtensionSlotCount { get; set; }

        /// <summary>Number of slots for interface modules.</summary>
        public int SlotCount { get; set; }

        /// <summary>Number of modules the device is configured with.</summary>
        public int ModulesCount { get; set; }

        /// <summary>How the device is debugged on line, or null when it cannot be.</summary>
        public OnlineDebugProtocolDescription OnlineDebugProtocolDescription { get; set; }

        public TypeCalibration TypeCalibration { get; set; } = TypeCalibration.NotCalibration;

        public bool CanSetTime { get; set; }

        public bool CanSetKey { get; set; }

        public bool CanFilterInput { get; set; }

        public bool CanFloat { get; set; } = true;

        public bool CanString { get; set; }

        public bool StSupported { get; set; }

        public bool HasExtendedDevParameter { get; set; }

        public DeviceFamily DeviceFamily { get; set; } = new();

        public Architecture Architecture { get; set; } = new();

        public MasterModbus MasterModbus { get; set; }

        public List<InOutDescription> InputDescriptions { get; set; } = new();

        public List<InOutDescription> OutputDescriptions { get; set; } = new();

        /// <summary>Blocks the device runs.</summary>
        [XmlArrayItem("Element")]
        public List<ItemElements> listElements { get; set; } = new();

        /// <summary>Names of the service variables the device has.</summary>
        [XmlArrayItem("Name")]
        public List<string> ServiceVariables { get; set; } = new();

        public List<VariableDescription> ServiceVariableDescriptions { get; set; } = new();

        /// <summary>Reads a description from a device-description file.</summary>
        public static DeviceDescription LoadDescription(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            try
            {
                return (DeviceDescription)Serializer.Deserialize(stream);
            }
            catch (InvalidOperationException ex)
            {
                throw new Exceptions.DeviceDescriptionException(ex.GetBaseException().Message);
            }
        }

        /// <summary>Writes the description in the format <see cref="LoadDescription"/> reads.</summary>
        public void Save(Stream stream) => Serializer.Serialize(stream, this);

        /// <summary>Whether the device has a memory area of the given kind.</summary>
        public static bool ExistTypeStorage(DeviceDescription description, StorageType storageType) =>
            description?.Architecture?.StorageDescriptions.Any(item => item.StorageType == storageType) == true;

        public int GetDiscreteInputCount() => InputDescriptions.Count(item => item.PinType == InOutPinType.Digital);

        public int GetAnalogInputCount() => InputDescriptions.Count(item => item.PinType != InOutPinType.Digital);

        public int GetAnalogueInputCount() => GetAnalogInputCount();

        public int GetDiscreteOutputCount() => OutputDescriptions.Count(item => item.PinType == InOutPinType.Digital);

        public int GetAnalogOutputCount() => OutputDescriptions.Count(item => item.PinType != InOutPinType.Digital);

        /// <summary>Numbers the inputs in their order, from 0.</summary>
        public void AssignInputVariableIndexes()
        {
            for (var i = 0; i < InputDescriptions.Count; i++) InputDescriptions[i].VariableIndex = i;
        }

        /// <summary>Numbers the outputs in their order, from 0.</summary>
        public void AssignOutputVariableIndexes()
        {
            for (var i = 0; i < OutputDescriptions.Count; i++) OutputDescriptions[i].VariableIndex = i;
        }

        /// <summary>Service variables the device describes; the targets' source is asked for nothing more.</summary>
        public IEnumerable<VariableDescription> GetServiceVariableDescriptions(ISourceData targetsSource) => ServiceVariableDescriptions;

        /// <summary>A copy of this description for another version of the loader.</summary>
        public DeviceDescription ChangeLoaderDeviceVersion(ushort loaderDeviceVersion)
        {
            var copy = DeepClone();
            copy.LoaderDeviceVersion = loaderDeviceVersion;
            return copy;
        }

        public DeviceDescription Clone() => DeepClone();

        /// <summary>A full copy, made through the file format.</summary>
        public DeviceDescription DeepClone()
        {
            using var stream = new MemoryStream();
            Save(stream);
            stream.Position = 0;
            return LoadDescription(stream);
        }

        public override bool Equals(object obj) =>
            obj is DeviceDescription other && string.Equals(Dev, other.Dev, StringComparison.OrdinalIgnoreCase) && Id == other.Id;

        public override int GetHashCode() => (Dev ?? string.Empty).ToUpperInvariant().GetHashCode() ^ Id;

        public override string ToString() => Name;
    }

    /// <summary>The description of an extension module, in the same file format as a device's.</summary>
    [Serializable]
    public class ModuleDescription : DeviceDescription
    {
        private static readonly XmlSerializer ModuleSerializer = new(typeof(ModuleDescription), new XmlRootAttribute("DeviceDescription"));

        public static new ModuleDescription LoadDescription(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            try
            {
                return (ModuleDescription)ModuleSerializer.Deserialize(stream);
            }
            catch (InvalidOperationException ex)
            {
                throw new Exceptions.DeviceDescriptionException(ex.GetBaseException().Message);
            }
        }

        /// <summary>Writes the module's description in the format <see cref="LoadDescription"/> reads.</summary>
        public void SaveDescription(Stream stream) => ModuleSerializer.Serialize(stream, this);
    }

    /// <summary>Family of devices: what its devices share.</summary>
    [Serializable]
    [XmlInclude(typeof(ContainersVer2System))]
    [XmlInclude(typeof(Series200System))]
    [XmlInclude(typeof(DefaultSystem))]
    public class DeviceFamily
    {
        public string Name { get; set; }

        public int MaxRamSize { get; set; }

        public int VersionContainers { get; set; }

        public string BaseDirectory { get; set; }

        public string LogicFileName { get; set; }

        public bool IsSupportedModules { get; set; }

        /// <summary>Whether the family's devices have screens that the visualization module edits.</summary>
        public bool IsVisualizationSupported { get; set; }

        public bool HasVisualizationModule() => IsVisualizationSupported;

        /// <summary>The modules that add the family's screens to the device settings.</summary>
        public List<DeviceScreenDescription> DeviceScreens { get; set; } = new();

        public List<ContainerDescription> ContainerDescriptions { get; set; } = new();

        public ContainerDescription GetContainerDescriptionByName(string name) =>
            ContainerDescriptions.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.Ordinal));
    }

    /// <summary>A family of plain relays: no containers, no extension modules, only its network interfaces.</summary>
    [Serializable]
    public class DefaultSystem : DeviceFamily
    {
        public List<Rs485InterfaceDescription> DeviceInterfaces { get; set; } = new();
    }

    /// <summary>An RS-485 interface of a device family, and the module that shows it: the assembly beside the program and the factory class in it.</summary>
    [Serializable]
    public class Rs485InterfaceDescription
    {
        public string Name { get; set; }

        /// <summary>Path of the module's assembly, from the program's folder.</summary>
        public string Library { get; set; }

        /// <summary>Full name of the module's <see cref="Owen.ExternalInterfaces.Interfaces.IInterfaceModuleFactory"/> class.</summary>
        public string ClassName { get; set; }
    }

    /// <summary>A module that adds screens of a device family to its settings: the assembly beside the program and the module's class in it.</summary>
    [Serializable]
    public class DeviceScreenDescription
    {
        /// <summary>Path of the module's assembly, from the program's folder.</summary>
        public string Library { get; set; }

        /// <summary>Full name of the module's class.</summary>
        public string ClassName { get; set; }
    }

    /// <summary>Memory and stack of a device.</summary>
    [Serializable]
    public class Architecture
    {
        public int StackDepth { get; set; } = 32;

        public int StackCellSize { get; set; } = 4;

        public int Alignment { get; set; } = 4;

        public int MaxCountVariable { get; set; }

        public int MaxCountFB { get; set; }

        public List<StorageDescription> StorageDescriptions { get; set; } = new();

        /// <summary>The areas of the network variables: the one a master reads and the one it writes.</summary>
        public IEnumerable<StorageDescription> GetNetworkDescriptions() =>
            StorageDescriptions.Where(item => item.StorageType is StorageType.NetworkReading or StorageType.NetworkWriting);

        /// <summary>Size in bytes of a value of the given type.</summary>
        public static int SizeOf(VariableType type) => type switch
        {
            VariableType.Bool or VariableType.Bit or VariableType.Boolean or VariableType.@bool or VariableType.BOOL or VariableType.Binary
                or VariableType.Byte or VariableType.SignedByte or VariableType.Bit8 or VariableType.INT8 => 1,
            VariableType.Word or VariableType.Integer16 or VariableType.INT16 or VariableType.Bit16 or VariableType.UnsignedShortInteger => 2,
            VariableType.DateTimeVar or VariableType.Long => 8,
            _ => 4,
        };
    }

    /// <summary>One memory area of a device, and the network registers it is seen at.</summary>
    [Serializable]
    public class StorageDescription
    {
        public StorageDescription()
        {
        }

        public StorageDescription(IEnumerable<AddressOutside> modbusValues)
        {
            this.modbusValues = modbusValues.ToList();
        }

        public StorageType StorageType { get; set; }

        /// <summary>Size in bytes; a negative size means as much as the family allows.</summary>
        public int Size { get; set; }

        public int Address { get; set; }

        /// <summary>Ranges of network registers of the area.</summary>
        public List<AddressOutside> modbusValues { get; set; } = new();

        /// <summary>Lowest register of all the ranges, and how many registers run from it to the highest.</summary>
        public void GetRegisterRange(out int minimumAddress, out int registerCount)
        {
            if (modbusValues.Count == 0)
            {
                minimumAddress = registerCount = 0;
                return;
            }

            minimumAddress = modbusValues.Min(item => item.FirstRegister);
            registerCount = modbusValues.Max(item => item.FirstRegister + (int)item.Count) - minimumAddress;
        }
    }

    /// <summary>A range of network registers: the first, in hexadecimal, and how many.</summary>
    [Serializable]
    public class AddressOutside
    {
        public string AddressRegister { get; set; }

        public long Count { get; set; }

        public int Index { get; set; }

        public string Description { get; set; }

        internal int FirstRegister => Convert.ToInt32(AddressRegister ?? "0", 16);

        /// <summary>Adds to <paramref name="list"/> one entry per register of the range.</summary>
        public void Generation(long count, List<AddressOutside> list, StorageType storageType)
        {
            for (var i = 0; i < count; i++)
                list.Add(new AddressOutside { AddressRegister = (FirstRegister + i).ToString("X"), Count = 1, Index = list.Count, Description = Description });
        }
    }

    /// <summary>Types of the values of input and output pins: digital pins carry a bit, analog ones a number.</summary>
    public static class InOutPinType
    {
        public const VariableType Digital = VariableType.Bool;

        public const VariableType Analog = VariableType.Analog;
    }

    /// <summary>What callers read of an input or output of a device.</summary>
    public interface IInputOutputDescription
    {
        string Title { get; }

        string Description { get; }

        VariableType PinType { get; }

        int VariableIndex { get; }

        VariableType RealVariableType { get; }

        string ModuleName { get; }

        string Company { get; }

        bool? UsedBitMask { get; }

        IEnumerable<object> Extensions { get; }
    }

    /// <summary>An input or output of a device.</summary>
    [Serializable]
    public class InOutDescription : IInputOutputDescription, Owen.ExternalInterfaces.IExportMetadata
    {
        private VariableType? _realVariableType;

        public string Title { get; set; }

        public string Description { get; set; }

        [XmlIgnore]
        public VariableType PinType { get; set; }

        /// <summary>The pin type as files write it: Digital, Analog or the name of a variable type.</summary>
        [XmlElement("PinType")]
        public string PinTypeText
        {
            get => PinType.ToString();
            set => PinType = value switch
            {
                "Digital" => InOutPinType.Digital,
                "Analog" or "Analogue" => InOutPinType.Analog,
                _ => (VariableType)Enum.Parse(typeof(VariableType), value),
            };
        }

        public int VariableIndex { get; set; }

        /// <summary>Name of the group the pin is listed under in the device settings; it may hold texts of several languages.</summary>
        public string GroupName { get; set; }

        /// <summary>Container and parameter that hold the pin's settings, on devices with containers.</summary>
        public string ContainerName { get; set; }

        public int ParameterId { get; set; }

        /// <summary>Type of the pin's variable; the pin's type when the file gives none.</summary>
        public VariableType RealVariableType
        {
            get => _realVariableType ?? PinType;
            set => _realVariableType = value;
        }

        public string ModuleName { get; set; }

        /// <summary>How the input is calibrated; standard unless the file says otherwise.</summary>
        public IOCalibrationType CalibrationType { get; set; }

        public string Company { get; set; }

        /// <summary>The maker's former name, under which older modules were exported.</summary>
        public string Company_old { get; set; }

        [XmlIgnore]
        public bool? UsedBitMask { get; set; }

        /// <summary>What else the pin's description says, e.g. that its type follows a parameter of the module.</summary>
        [XmlArrayItem(typeof(VariableTypeExtension))]
        public List<object> Extensions { get; set; } = new();

        IEnumerable<object> IInputOutputDescription.Extensions => Extensions;

        public ParameterLocation CreateContainerParameterLocation() => new(ContainerName, ParameterId);

        public override string ToString() => Title;

        /// <summary>The logical kinds of pins, as pin types.</summary>
        public static class LogicalPinType
        {
            public const VariableType Discret = InOutPinType.Digital;
        }
    }

    /// <summary>How an input of a device is calibrated: by the standard routine or through a conductivity measuring module.</summary>
    public enum IOCalibrationType
    {
        Standard,
        CDMMEASURINGMODULE
    }

    /// <summary>A block a device runs: the element's type name and its operation code.</summary>
    [Serializable]
    public class ItemElements
    {
        public string NameType { get; set; }

        /// <summary>Title the block is shown and created with.</summary>
        public string Title { get; set; }

        /// <summary>Group of the library the block stands in.</summary>
        public string NameGroup { get; set; }

        public FB TypeFB { get; set; }

        /// <summary>The kind of document the block may be placed in.</summary>
        public TypeDocument TypeDocument { get; set; }
    }

    /// <summary>A kind of document that blocks of a device are placed in.</summary>
    public enum TypeDocument
    {
        /// <summary>The program's scheme.</summary>
        TypeProc
    }

    /// <summary>The protocol a device is debugged on line with.</summary>
    [Serializable]
    public class OnlineDebugProtocolDescription
    {
        public int Version { get; set; }
    }

    /// <summary>What a device offers as a Modbus master.</summary>
    [Serializable]
    public class MasterModbus
    {
        public List<Rs485ReadFunction> ReadFunctions { get; set; } = new();

        public List<Rs485WriteFunction> WriteFunctions { get; set; } = new();

        /// <summary>How many requests the master may send in one cycle; a negative value means no limit.</summary>
        public int MaxRequestCount { get; set; } = -1;
    }
}
