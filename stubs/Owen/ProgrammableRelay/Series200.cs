// Stand-in for the maker's framework: the generator of devices with extension modules and Modbus masters on their buses (Owen.ProgrammableRelay and below).
using System.IO;
using System.Text;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Helper;
using Owen.ProgrammableRelay.Interfaces;
using Owen.ProgrammableRelay.LowLevelStructures;
using Owen.ProgrammableRelay.MasterModbusStructures;

namespace Owen.ProgrammableRelay
{
    /// <summary>A generator whose program also configures the extension modules and Modbus masters of the device.</summary>
    public abstract class CompositeGenerator : Generator
    {
        protected CompositeGenerator(DeviceDescription deviceDescription)
            : base(deviceDescription)
        {
        }

        /// <summary>Generator of the user program itself.</summary>
        public Generator GeneratorLogic => this;
    }

    /// <summary>Generator of the devices of series 200: the main device with modules in slots and Modbus masters on its interfaces.</summary>
    public class GeneratorSeries200 : CompositeGenerator, IMasterModbusCollection, IDeviceModuleCollection
    {
        private readonly IUserInterfaceFacade _userInterface;
        private readonly List<DeviceDescription> _moduleDescriptions;
        private IVisualObject _visualRoot;

        public GeneratorSeries200(ContainerSystemGeneratorComponentsFactory componentsFactory, IUserInterfaceFacade userInterface,
            List<DeviceDescription> moduleDescriptions, ManagerRam managerRam)
            : base(componentsFactory.DeviceDescription)
        {
            _userInterface = userInterface ?? throw new ArgumentNullException(nameof(userInterface));
            _moduleDescriptions = moduleDescriptions ?? new List<DeviceDescription>();
            ManagerRam = managerRam;
            GlobalVariableDictionary = new GlobalVariableDictionary(this);
        }

        public ManagerRam ManagerRam { get; }

        public GlobalVariableDictionary GlobalVariableDictionary { get; }

        public ManagerConstantMemory ManagerConstantMemory { get; } = new();

        public IVisualObject VisualRoot => _visualRoot;

        public IEnumerable<MasterModbusInfo> GetMasterModbusCollection() => _userInterface.GetMasterModbusInfos(this);

        public IEnumerable<ExtensionModuleInfo> GetDeviceModules() =>
            _userInterface.GetDeviceModuleInfos(DeviceDescription, _moduleDescriptions.Where(item => item != null), this);

        public void SetVisualRoot(IVisualObject visualObject) => _visualRoot = visualObject;

        /// <summary>
        /// Makes the variables of the device, then those of the inputs and outputs of each module in its slot: the modules
        /// in slot order, each with the description at its place in the list the generator was given.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            foreach (var (model, description) in _userInterface.GetSortedDeviceModuleModels().Zip(_moduleDescriptions, (model, description) => (model, description)))
            {
                var module = new DeviceModuleInfo(model.SlotNumber, description);
                foreach (var input in description?.InputDescriptions ?? new())
                    AddVariable(new DeviceModuleVariable(NextFreeVariableId(), ReserveInputOutputBlock(StorageType.Input, Architecture.SizeOf(input.RealVariableType)),
                        new VariableTemplate(input.RealVariableType, StorageType.Input), VariableInputOutputType.Input, module));
                foreach (var output in description?.OutputDescriptions ?? new())
                    AddVariable(new DeviceModuleVariable(NextFreeVariableId(), ReserveInputOutputBlock(StorageType.Output, Architecture.SizeOf(output.RealVariableType)),
                        new VariableTemplate(output.RealVariableType, StorageType.Output), VariableInputOutputType.Output, module));
            }
        }

        /// <summary>A module in a slot, as its variables know it.</summary>
        private sealed class DeviceModuleInfo : IDeviceModuleInfo
        {
            public DeviceModuleInfo(uint address, DeviceDescription deviceDescription)
            {
                Address = address;
                DeviceDescription = deviceDescription;
            }

            public uint Address { get; }

            public DeviceDescription DeviceDescription { get; }
        }
    }

    /// <summary>Offsets of the program's variables in the device's global memory.</summary>
    public class GlobalVariableDictionary
    {
        private readonly Generator _generator;

        public GlobalVariableDictionary(Generator generator)
        {
            _generator = generator;
        }

        public int GetOffset(IRealVariable variable) =>
            _generator.GetVariable(variable?.Id ?? throw new ArgumentNullException(nameof(variable)))?.Address
            ?? throw new KeyNotFoundException(variable.Id.ToString());
    }

    /// <summary>Constant data of the program, numbered block by block.</summary>
    public class ManagerConstantMemory
    {
        private readonly List<byte> _data = new();
        private uint _lastId;

        public IReadOnlyList<byte> Data => _data;

        public void Write(IList<byte> data)
        {
            _data.AddRange(data);
            _lastId++;
        }

        public uint GetLastId() => _lastId;
    }
}

namespace Owen.ProgrammableRelay.ContainersVer2
{
    /// <summary>Generator of the devices with containers: the program's variables also make the data of the logic container.</summary>
    public class ContainersGeneratorVer2 : CompositeGenerator
    {

        public ContainersGeneratorVer2(DeviceDescription deviceDescription, IGeneratorFacade generatorFacade)
            : base(deviceDescription)
        {
            GeneratorFacade = generatorFacade;
        }

        public IGeneratorFacade GeneratorFacade { get; }

        /// <summary>A remote variable is kept in temporary storage, which the Modbus master's container fills and empties.</summary>
        public override StorageType DetermineInputRemoteVariableStorage() => StorageType.TemporaryStorage;

        /// <summary>The file, in the folder of the device's utilities, that the program builder takes the program's code from.</summary>
        public const string ProgramCodeFileName = "Logic.code";

        /// <summary>Writes the program as every generator does, and its code to the folder of the device's utilities for the program builder.</summary>
        public override void WriteTo(ProgramCode program, Stream stream)
        {
            base.WriteTo(program, stream);
            Directory.CreateDirectory(OwenLogicFolderPath.OwenLogicBinDevicePath);
            File.WriteAllBytes(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, ProgramCodeFileName), program.GetCodeBytes());
        }

        /// <summary>Image of the global memory the logic container shares: the initial value of every global variable at its address.</summary>
        public IEnumerable<byte> GetLogicContainerData()
        {
            var variables = GetVariables().Where(item => item.Template.StorageType == StorageType.Global && item.Address >= 0).ToList();
            var image = new byte[variables.Select(item => item.Address + item.Value.Length).DefaultIfEmpty(0).Max()];
            foreach (var variable in variables) Array.Copy(variable.Value, 0, image, variable.Address, variable.Value.Length);
            return image;
        }
    }
}

namespace Owen.ProgrammableRelay.Factories
{
    /// <summary>What a series 200 generator is made of, from the device's description.</summary>
    public class ContainerSystemGeneratorComponentsFactory
    {
        public ContainerSystemGeneratorComponentsFactory(DeviceDescription deviceDescription, object components)
        {
            DeviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
        }

        public DeviceDescription DeviceDescription { get; }
    }

    /// <summary>The RAM of the device, as its description gives it.</summary>
    public class ManagerRam
    {
        public ManagerRam(DeviceDescription deviceDescription)
        {
            Size = deviceDescription.Architecture.StorageDescriptions.FirstOrDefault(item => item.StorageType == StorageType.Ram)?.Size ?? 0;
        }

        public int Size { get; }
    }
}

namespace Owen.ProgrammableRelay.Helper
{
    /// <summary>What the generator knows of the device it builds for.</summary>
    public class GeneratorFacade : IGeneratorFacade
    {
        public GeneratorFacade(DeviceDescription deviceDescription)
        {
            DeviceDescription = deviceDescription;
        }

        public DeviceDescription DeviceDescription { get; }
    }
}

namespace Owen.ProgrammableRelay.Interfaces
{
    /// <summary>What the series 200 generator asks of the program: modules, masters, keys and screens.</summary>
    public interface IUserInterfaceFacade
    {
        IGeneratorFacade GeneratorFacade { get; }

        IEnumerable<IDeviceModuleModelInfo> GetSortedDeviceModuleModels();

        IEnumerable<MasterModbusInfo> GetMasterModbusInfos(CompositeGenerator generator);

        IEnumerable<ExtensionModuleInfo> GetDeviceModuleInfos(DeviceDescription deviceDescription, IEnumerable<DeviceDescription> moduleDescriptions,
            CompositeGenerator compositeGenerator);

        uint GetCrcInitialiValue();

        int GetVisualizationAllocatedSize(ICollection<byte> visualizationData, ICollection<byte> constantData);
    }

    /// <summary>A slave device that a Modbus master of the device polls.</summary>
    public interface IModbusDeviceInfo
    {
    }

    /// <summary>The model of an extension module of a series 200 device.</summary>
    public interface IDeviceModuleModel
    {
    }

    /// <summary>The builder of a series 200 program, as analyzers use it.</summary>
    public interface ISeries200BuilderFacade : IBuilderFacade, IMasterModbusCollection, IDeviceModuleCollection
    {
        int GetGlobalVariableOffset(IRealVariable variable);

        void Write(IList<byte> data);

        uint GetLastId();

        IRealVariable GetVariable(Guid idVariable);
    }

    /// <summary>Something that holds the Modbus masters of the project.</summary>
    public interface IMasterModbusCollection
    {
        IEnumerable<MasterModbusInfo> GetMasterModbusCollection();
    }

    /// <summary>Something that holds the extension modules of the project.</summary>
    public interface IDeviceModuleCollection
    {
        IEnumerable<ExtensionModuleInfo> GetDeviceModules();
    }
}

namespace Owen.ProgrammableRelay.LowLevelStructures
{
    /// <summary>Parameters an extension module is configured with.</summary>
    public class BaseModuleParameters
    {
        public BaseModuleParameters(IEnumerable<IParameter> inputParameters, IEnumerable<IParameter> outputParameters)
        {
            InputParameters = inputParameters.ToList();
            OutputParameters = outputParameters.ToList();
        }

        public IReadOnlyList<IParameter> InputParameters { get; }

        public IReadOnlyList<IParameter> OutputParameters { get; }
    }

    /// <summary>Makes the parameters of a kind of extension module.</summary>
    public interface IDeviceModuleParametersFactory
    {
        BaseModuleParameters CreateModuleParameters(IEnumerable<IParameter> inputParameters, IEnumerable<IParameter> outputParameters, IGeneratorFacade generatorFacade);
    }
}

namespace Owen.ProgrammableRelay.MasterModbusStructures
{
    using Owen.ProgrammableRelay.Interfaces;

    /// <summary>A Modbus master on an interface of the device: the slaves it polls.</summary>
    public class MasterModbusInfo
    {
        public MasterModbusInfo(IEnumerable<object> devices, IVariableSource variables, IGeneratorFacade generatorFacade, CompositeGenerator generator)
        {
            Devices = devices.ToList();
            Variables = variables;
            Generator = generator;
        }

        public int SlotNumber { get; set; }

        public IReadOnlyList<object> Devices { get; }

        public IVariableSource Variables { get; }

        public CompositeGenerator Generator { get; }

        /// <summary>Checks the master against the program being built.</summary>
        public void Analyze(ISeries200BuilderFacade builderFacade)
        {
            if (builderFacade == null) throw new ArgumentNullException(nameof(builderFacade));
        }
    }

    /// <summary>An extension module in a slot: its structure, description and parameters.</summary>
    public class ExtensionModuleInfo
    {
        public ExtensionModuleInfo(DeviceModuleStructure structure, DeviceDescription description, BaseModuleParameters parameters)
        {
            Structure = structure;
            Description = description;
            Parameters = parameters;
        }

        public DeviceModuleStructure Structure { get; }

        public DeviceDescription Description { get; }

        public BaseModuleParameters Parameters { get; }
    }

    /// <summary>How a module is reached on the bus: address, function and version bytes.</summary>
    public class DeviceModuleStructure
    {
        public DeviceModuleStructure(object moduleModel, IGeneratorFacade generatorFacade, Encoding encoding, CompositeGenerator generator)
        {
            ModuleModel = moduleModel;
            Encoding = encoding;
            Generator = generator;
        }

        public object ModuleModel { get; }

        public Encoding Encoding { get; }

        public CompositeGenerator Generator { get; }

        public uint Address { get; set; }

        public uint Function { get; set; }

        public byte[] VerValue { get; set; }

        /// <summary>Checks the module against the program being built.</summary>
        public void Analyze(ISeries200BuilderFacade builderFacade)
        {
            if (builderFacade == null) throw new ArgumentNullException(nameof(builderFacade));
        }
    }
}
