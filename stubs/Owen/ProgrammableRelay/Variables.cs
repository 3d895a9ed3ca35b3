// Stand-in for the maker's framework: program variables, their descriptors and references (Owen.ProgrammableRelay).
using Owen.General;

namespace Owen.ProgrammableRelay
{
    /// <summary>A variable placed in the device's memory.</summary>
    public interface IRealVariable
    {
        int Id { get; }

        void SetSimulationValue(byte[] value);
    }

    /// <summary>A variable whose values are bounded by the range of its type.</summary>
    public interface IVariableValueRange
    {
        /// <summary>Greatest value the variable takes, as a value of <typeparamref name="TResult"/>.</summary>
        TResult GetMaximumValue<TResult>();
    }

    /// <summary>What gives the real variable of a descriptor in a program.</summary>
    public interface IVariableStorage
    {
        IRealVariable GetVariable(ProgramCode program);
    }

    /// <summary>Name, type and memory area of a placed variable.</summary>
    public class VariableTemplate
    {
        public VariableTemplate()
        {
        }

        public VariableTemplate(VariableType valueType, StorageType storageType)
        {
            ValueType = valueType;
            StorageType = storageType;
        }

        public string Name { get; set; }

        public VariableType ValueType { get; set; }

        public StorageType StorageType { get; set; }
    }

    /// <summary>A variable placed by the generator: its id, address, template and simulated value.</summary>
    public class BaseVariable : IRealVariable
    {
        public BaseVariable(int id, int address, VariableTemplate template)
        {
            Id = id;
            Address = address;
            Template = template ?? throw new ArgumentNullException(nameof(template));
            Value = new byte[Architecture.SizeOf(template.ValueType)];
        }

        public int Id { get; }

        /// <summary>Address in its memory area, or -1 while it is not placed.</summary>
        public int Address { get; set; }

        public VariableTemplate Template { get; }

        /// <summary>Simulated value as the device holds it.</summary>
        public byte[] Value { get; private set; }

        /// <summary>Simulated value read as the variable's type.</summary>
        public object ValueSimulator
        {
            get
            {
                var bytes = new byte[8];
                Array.Copy(Value, bytes, Math.Min(Value.Length, bytes.Length));
                return Template.ValueType switch
                {
                    VariableType.Float or VariableType.REAL or VariableType.Real or VariableType.Float32 or VariableType.float32
                        or VariableType.FloatVar or VariableType.FloatingPoint or VariableType.Single or VariableType.FP32 or VariableType.Float4 => BitConverter.ToSingle(bytes, 0),
                    VariableType.Bool or VariableType.Bit or VariableType.Boolean or VariableType.@bool or VariableType.BOOL => bytes[0] != 0,
                    _ when Value.Length == 2 => BitConverter.ToUInt16(bytes, 0),
                    _ when Value.Length == 1 => bytes[0],
                    _ => BitConverter.ToInt32(bytes, 0),
                };
            }
        }

        /// <summary>Sets the simulated value, widened or cut to the size of the variable's type; a change is announced.</summary>
        public void SetSimulationValue(byte[] value)
        {
            var cell = new byte[Architecture.SizeOf(Template.ValueType)];
            if (value != null) Array.Copy(value, cell, Math.Min(value.Length, cell.Length));
            if (cell.SequenceEqual(Value)) return;
            Value = cell;
            DomainEvents.Raise(new VariableValueChangedEvent(this, ValueSimulator));
        }

        /// <summary>Sets the simulated value from a number or its text, read as a value of the variable's type.</summary>
        public void SetSimulationValue(object value) => SetSimulationValue(VariableValueConverter.Instance.ConvertFrom(value, Template.ValueType));

        public override string ToString() => $"{Template.Name ?? Id.ToString()} ({Template.ValueType}, {Template.StorageType}:{Address})";
    }

    /// <summary>A variable of the device that the generator has not placed: it has no id and no address, only its template and simulated value.</summary>
    public class DeviceVariable : BaseVariable
    {
        public DeviceVariable(VariableTemplate template)
            : base(-1, -1, template)
        {
        }
    }

    /// <summary>Whether a module's variable stands for one of its inputs or one of its outputs.</summary>
    public enum VariableInputOutputType
    {
        Input,
        Output
    }

    /// <summary>A placed variable of an input or output of an extension module on the device's bus.</summary>
    public class DeviceModuleVariable : BaseVariable
    {
        public DeviceModuleVariable(int id, int address, VariableTemplate template, VariableInputOutputType inputOutputType, Owen.ExternalInterfaces.Interfaces.IDeviceModuleInfo moduleInfo)
            : base(id, address, template)
        {
            InputOutputType = inputOutputType;
            ModuleInfo = moduleInfo ?? throw new ArgumentNullException(nameof(moduleInfo));
        }

        public VariableInputOutputType InputOutputType { get; }

        /// <summary>The module the variable belongs to, with its address on the bus.</summary>
        public Owen.ExternalInterfaces.Interfaces.IDeviceModuleInfo ModuleInfo { get; }
    }

    /// <summary>The simulated value of a variable changed.</summary>
    public class VariableValueChangedEvent : DomainEvent
    {
        public VariableValueChangedEvent(BaseVariable variable, object value)
        {
            Variable = variable;
            Value = value;
        }

        public BaseVariable Variable { get; }

        public object Value { get; }
    }

    /// <summary>Where a variable lies on the bus: the device's position (0 for the main device) and the variable's index.</summary>
    public class GlobalVariableIndex : IEquatable<GlobalVariableIndex>, IComparable<GlobalVariableIndex>
    {
        public GlobalVariableIndex(uint devicePositionOnBus, int variableIndex)
        {
            DevicePositionOnBus = devicePositionOnBus;
            VariableIndex = variableIndex;
        }

        public uint DevicePositionOnBus { get; }

        public int VariableIndex { get; set; }

        public bool Equals(GlobalVariableIndex other) =>
            other != null && DevicePositionOnBus == other.DevicePositionOnBus && VariableIndex == other.VariableIndex;

        public override bool Equals(object obj) => Equals(obj as GlobalVariableIndex);

        public override int GetHashCode() => (int)DevicePositionOnBus * 397 ^ VariableIndex;

        /// <summary>Devices in their order on the bus, then variables in theirs.</summary>
        public int CompareTo(GlobalVariableIndex other) =>
            other == null ? 1 : DevicePositionOnBus != other.DevicePositionOnBus ? DevicePositionOnBus.CompareTo(other.DevicePositionOnBus) : VariableIndex.CompareTo(other.VariableIndex);

        /// <summary>Number of variables from <paramref name="right"/> to <paramref name="left"/> on the same device.</summary>
        public static int operator -(GlobalVariableIndex left, GlobalVariableIndex right)
        {
            if (left.DevicePositionOnBus != right.DevicePositionOnBus) throw new InvalidOperationException();
            return left.VariableIndex - right.VariableIndex;
        }

        public override string ToString() => $"{DevicePositionOnBus}:{VariableIndex}";
    }

    /// <summary>A variable of the program as the editor knows it.</summary>
    public interface IVariableDescriptor
    {
        Guid UniqueId { get; }

        string NameVariable { get; set; }

        VariableType TypeVariable { get; set; }

        string Comment { get; set; }

        bool IsRetain { get; set; }

        bool IsVirtual { get; }

        /// <summary>True for the descriptor that stands for no variable.</summary>
        bool IsEmpty { get; }

        BaseVariable GetRealVariable(ProgramCode program);

        IRealVariable GetVariable(ProgramCode program);

        IEnumerable<BaseReferenceToVariableDescriptor> GetReferences();

        BaseReferenceToVariableDescriptor FindReferenceByTarget(object target);

        void AddVariableReference(BaseReferenceToVariableDescriptor reference);

        void RemoveVariableReference(BaseReferenceToVariableDescriptor reference);

        int RemoveExternalReference(object target);

        void RemoveAllVariableReferences(object target);
    }

    /// <summary>Something that holds variable descriptors under property names.</summary>
    public interface IVariableDescriptorContainer
    {
        IEnumerable<IVariableDescriptor> GetVariableDescriptors();

        void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor);
    }

    /// <summary>Source of the project's variables.</summary>
    public interface IVariableSource
    {
        BaseVariable GetVariable(Guid idVariable, ProgramCode program);

        IVariableDescriptor GetVariableDescriptor(Guid idVariable);

        bool IsUsed(Guid variableId);
    }

    /// <summary>Where a reference to a variable comes from.</summary>
    public enum ReferenceToDocumentType
    {
        /// <summary>From an element of the program's own documents.</summary>
        Internal,

        /// <summary>From outside the documents: containers, screens, the network.</summary>
        External,
    }

    /// <summary>A reference from somewhere (an element, a container, a screen) to a variable descriptor.</summary>
    [Serializable]
    public abstract class BaseReferenceToVariableDescriptor
    {
        private readonly HashSet<Guid> _variables = new();

        protected BaseReferenceToVariableDescriptor(ReferenceToDocumentType referenceType, ReferenceAction referenceAction)
        {
            ReferenceType = referenceType;
            ReferenceAction = referenceAction;
        }

        public ReferenceToDocumentType ReferenceType { get; }

        public ReferenceAction ReferenceAction { get; set; }

        /// <summary>Variables this reference is added to.</summary>
        public IEnumerable<Guid> Variables => _variables;

        /// <summary>Removes the reference from where it stands.</summary>
        public abstract void ClearReference();

        /// <summary>Text that tells the user where the reference stands.</summary>
        public abstract string GetPath();

        public abstract bool EqualsTarget(object target);

        public virtual bool CanChangeVariableType(VariableType newType) => true;

        public bool IsExternal() => ReferenceType == ReferenceToDocumentType.External;

        public bool IsInternal() => ReferenceType == ReferenceToDocumentType.Internal;

        /// <summary>Whether the variable may be kept in retained memory: what refers to it from outside needs it in global memory.</summary>
        public virtual bool IsRetainSupported() => IsInternal();

        public virtual void OnAddedToVariable(Guid variableUniqueId) => _variables.Add(variableUniqueId);

        public virtual void OnRemovedFromVariable(Guid variableUniqueId) => _variables.Remove(variableUniqueId);

        public override string ToString() => GetPath();
    }

    /// <summary>Hands out ids one after another, from <see cref="MinId"/> up to a greatest one.</summary>
    public class UniqueIdManager
    {
        private readonly long _maxId;
        private long? _next;

        /// <param name="maxId">The id past which no more are handed out.</param>
        public UniqueIdManager(long maxId)
        {
            _maxId = maxId;
        }

        /// <summary>The first id handed out.</summary>
        public long MinId { get; set; }

        public int GetNextId() => (int)Next();

        public uint GetNextIdAsUnsigned() => (uint)Next();

        private long Next()
        {
            var id = _next ?? MinId;
            if (id > _maxId)
            {
                throw new OverflowException($"No id is left between {MinId} and {_maxId}.");
            }

            _next = id + 1;
            return id;
        }
    }
}
