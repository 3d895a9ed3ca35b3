// Stand-in for the maker's framework: the code generator that places variables in the device's memory (Owen.ProgrammableRelay).
using System.IO;
using Owen.General;
using Owen.MxProtocolCommon.Cryptography;
using Owen.ProgrammableRelay.ContainersVer2.Events;
using Owen.ProgrammableRelay.Events;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Helper;
using Owen.ProgrammableRelay.Series200;

namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// Places the program's variables in the memory areas of the device, keeps count of what the program
    /// uses and writes the finished program.
    /// </summary>
    public abstract class Generator
    {
        private readonly Dictionary<int, BaseVariable> _variables = new();
        private readonly Dictionary<(bool Input, int Index), BaseVariable> _networkVariables = new();
        private readonly Dictionary<StorageType, int> _used = new();
        private readonly Dictionary<StorageType, int> _inputOutputImage = new();
        private readonly List<BaseVariable> _inputs = new();
        private readonly List<BaseVariable> _outputs = new();
        private int _nextFreeId = 0x10000;

        protected Generator(DeviceDescription deviceDescription)
        {
            DeviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
        }

        public DeviceDescription DeviceDescription { get; }

        public int UsedCountFB { get; private set; }

        public int UsedCountVariable => _variables.Count;

        /// <summary>Deepest the value stack went in the programs built with this generator.</summary>
        public int UsedDepthStack { get; set; }

        public long ReservedFlash => GetUsed(StorageType.Rom);

        public int ReservedRetain => GetUsed(StorageType.Retain);

        public int ReservedSystemRetain => GetUsed(StorageType.SystemRetain);

        public int ReservedSystemRam => GetUsed(StorageType.SystemRam);

        public int ReservedVisualizationRam => GetUsed(StorageType.VisualizationRamMemory) + GetUsed(StorageType.VisualizationRam);

        /// <summary>
        /// Makes the variables of the device's inputs and outputs, and its service variables in the order the description
        /// names them (each next to the one before it), of the type their description gives.
        /// </summary>
        public virtual void Initialize()
        {
            foreach (var input in DeviceDescription.InputDescriptions)
                _inputs.Add(CreateInputOutputVariable(input.RealVariableType, StorageType.Input));
            foreach (var output in DeviceDescription.OutputDescriptions)
                _outputs.Add(CreateInputOutputVariable(output.RealVariableType, StorageType.Output));
            foreach (var name in DeviceDescription.ServiceVariables)
            {
                var type = DeviceDescription.ServiceVariableDescriptions.FirstOrDefault(item => item.Name == name)?.Type ?? VariableType.Int;
                CreateVariable(NextFreeVariableId(), type, StorageType.SystemRam, null).Template.Name = name;
            }
        }

        public int GetUsedRam() => GetUsed(StorageType.Ram) + GetUsed(StorageType.RAM) + GetUsed(StorageType.Global)
            + GetUsed(StorageType.local) + GetUsed(StorageType.Calculation);

        /// <summary>A new, empty program for this generator's device.</summary>
        public ProgramCode CreateProgram() => new(this, DeviceDescription.Architecture?.StackCellSize ?? 4);

        public BaseVariable GetVariable(int id) => _variables.TryGetValue(id, out var variable) ? variable : null;

        public IEnumerable<BaseVariable> GetVariables() => _variables.Values.OrderBy(item => item.Id);

        /// <summary>Places a new variable; a variable with the same id is replaced.</summary>
        public BaseVariable CreateVariable(int id, VariableType type, StorageType storage, object defaultValue)
        {
            var size = Architecture.SizeOf(type);
            var variable = new BaseVariable(id, ReserveMemoryBlock(storage, size), new VariableTemplate { ValueType = type, StorageType = storage });
            if (defaultValue != null) variable.SetSimulationValue(ToBytes(defaultValue));
            _variables[id] = variable;
            return variable;
        }

        /// <summary>Keeps a variable placed by a generator of its own kind; a variable with the same id is replaced.</summary>
        protected void AddVariable(BaseVariable variable) => _variables[variable.Id] = variable;

        public BaseVariable GetNetworkVariable(int index, bool input) =>
            _networkVariables.TryGetValue((input, index), out var variable) ? variable : null;

        public BaseVariable CreateNetworkVariable(int index, VariableType type, bool input, object defaultValue)
        {
            var variable = CreateVariable(NextFreeVariableId(), type, input ? StorageType.NetworkReading : StorageType.NetworkWriting, defaultValue);
            _networkVariables[(input, index)] = variable;
            return variable;
        }

        public BaseVariable GetInputVariable(int inputNumber) => _inputs[inputNumber];

        public BaseVariable GetOutputVariable(int outputNumber) => _outputs[outputNumber];

        /// <summary>Memory area of a variable that is only read from other devices.</summary>
        public virtual StorageType DetermineInputRemoteVariableStorage() => StorageType.Remote;

        /// <summary>Memory area of a variable with the given references.</summary>
        public virtual StorageType DetermineVariableStorage(IEnumerable<BaseReferenceToVariableDescriptor> references) => StorageType.Global;

        /// <summary>
        /// Reserves <paramref name="size"/> bytes of a memory area, aligned; returns the address of the block. Raises
        /// <see cref="OutOfMemoryEvent"/> when the area the device describes is too small for it.
        /// </summary>
        public int ReserveMemoryBlock(StorageType storage, int size)
        {
            var alignment = Math.Max(1, DeviceDescription.Architecture?.Alignment ?? 1);
            var used = GetUsed(storage);
            var address = (used + alignment - 1) / alignment * alignment;
            _used[storage] = address + size;
            var available = DeviceDescription.Architecture?.StorageDescriptions.FirstOrDefault(item => item.StorageType == storage)?.Size ?? -1;
            if (available >= 0 && address + size > available)
                DomainEvents.Raise(new OutOfMemoryEvent($"The program needs {address + size} bytes of {storage} memory; the device has {available}."));
            return address;
        }

        /// <summary>
        /// Reserves <paramref name="size"/> bytes of the device's input or output image, aligned; returns the address of the
        /// block. The image is the device's own: it takes nothing of the retained memory and the RAM that the description gives
        /// the program, which <see cref="StorageType.Input"/> and <see cref="StorageType.Output"/> also name.
        /// </summary>
        protected int ReserveInputOutputBlock(StorageType storage, int size)
        {
            var alignment = Math.Max(1, DeviceDescription.Architecture?.Alignment ?? 1);
            var used = _inputOutputImage.TryGetValue(storage, out var value) ? value : 0;
            var address = (used + alignment - 1) / alignment * alignment;
            _inputOutputImage[storage] = address + size;
            return address;
        }

        private BaseVariable CreateInputOutputVariable(VariableType type, StorageType storage)
        {
            var variable = new BaseVariable(NextFreeVariableId(), ReserveInputOutputBlock(storage, Architecture.SizeOf(type)), new VariableTemplate(type, storage));
            AddVariable(variable);
            return variable;
        }

        public int NextFreeVariableId()
        {
            while (_variables.ContainsKey(_nextFreeId)) _nextFreeId++;
            return _nextFreeId++;
        }

        public void CountFunctionalBlock() => UsedCountFB++;

        /// <summary>
        /// Writes the finished program: the code of <paramref name="program"/> after a header of its size. Both are kept
        /// in the device's program memory (<see cref="StorageType.Rom"/>).
        /// </summary>
        public virtual void WriteTo(ProgramCode program, Stream stream)
        {
            var code = program.GetCodeBytes();
            UsedDepthStack = Math.Max(UsedDepthStack, program.Stack.MaxDepth);
            var header = BitConverter.GetBytes(code.Length);
            ReserveMemoryBlock(StorageType.Rom, header.Length + code.Length);
            stream.Write(header, 0, header.Length);
            stream.Write(code, 0, code.Length);
            DomainEvents.Raise(new ProgramCrcCalculatedEvent(ProgramCrc.Compute(code)));
        }

        /// <summary>The CRC-32 the device checks a written program by.</summary>
        internal static readonly CrcGenerator ProgramCrc = new(0x04C11DB7, 0xFFFFFFFF);

        private int GetUsed(StorageType storage) => _used.TryGetValue(storage, out var used) ? used : 0;

        private static byte[] ToBytes(object value) => value switch
        {
            byte[] bytes => bytes,
            bool b => new[] { (byte)(b ? 1 : 0) },
            float f => BitConverter.GetBytes(f),
            double d => BitConverter.GetBytes((float)d),
            uint u => BitConverter.GetBytes(u),
            long l => BitConverter.GetBytes((int)l),
            IConvertible c => BitConverter.GetBytes(c.ToInt32(null)),
            _ => Array.Empty<byte>(),
        };
    }

    /// <summary>Generator of the devices that run one program.</summary>
    public class GeneratorDefault : Generator
    {
        private readonly DetermineVariableStorageByReferences _storageByReferences;

        public GeneratorDefault(DefaultGeneratorParametersFactory parametersFactory, IGeneratorFacade generatorFacade,
            DetermineVariableStorageByReferences storageByReferences, bool useRemoteStorage)
            : base(parametersFactory.DeviceDescription)
        {
            GeneratorFacade = generatorFacade;
            _storageByReferences = storageByReferences;
            UseRemoteStorage = useRemoteStorage;
        }

        public IGeneratorFacade GeneratorFacade { get; }

        public bool UseRemoteStorage { get; }

        public override StorageType DetermineInputRemoteVariableStorage() => UseRemoteStorage ? StorageType.Remote : StorageType.Global;

        public override StorageType DetermineVariableStorage(IEnumerable<BaseReferenceToVariableDescriptor> references) =>
            _storageByReferences?.Determine(references) ?? base.DetermineVariableStorage(references);
    }
}

namespace Owen.ProgrammableRelay.Factories
{
    /// <summary>Parameters of the default generator, taken from the device's description.</summary>
    public class DefaultGeneratorParametersFactory
    {
        public DefaultGeneratorParametersFactory(DeviceDescription deviceDescription)
        {
            DeviceDescription = deviceDescription;
        }

        public DeviceDescription DeviceDescription { get; }
    }
}

namespace Owen.ProgrammableRelay.Series200
{
    /// <summary>Chooses a variable's memory area from what its references do with it.</summary>
    public class DetermineVariableStorageByReferences
    {
        /// <summary>Variables written from outside (containers, screens, the network) are kept in retained-free global memory; others are local.</summary>
        public StorageType Determine(IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            var list = references?.ToList() ?? new List<BaseReferenceToVariableDescriptor>();
            return list.Any(item => item.ReferenceType == ReferenceToDocumentType.External) ? StorageType.Global : StorageType.Ram;
        }
    }
}

namespace Owen.ProgrammableRelay.Helper
{
    /// <summary>What the generator asks of the program's user interface.</summary>
    public interface IGeneratorFacade
    {
    }
}
