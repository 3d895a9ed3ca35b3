// Stand-in for the RS-485 interface library's saved variables, device templates and the events it raises while a project loads (AQteck.InterfaceRs485.Models).
using System.Windows.Forms;
using Owen.General;
using Owen.ProgrammableRelay;

namespace AQteck.InterfaceRs485.Models
{
    /// <summary>
    /// The saved state of a variable read from or written to a device on the RS-485 line.
    /// </summary>
    public sealed class Rs485VariableSnapshot
    {
        public Rs485VariableSnapshot(Guid uniqueId, string name, VariableType dataType, uint register, int registerCount,
            uint bitNumber, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction, Guid startReadingVariable,
            Guid startWritingVariable, Guid rwStatusVariable, string comment, Guid ownerDevice, bool? writedVariableToChanged)
        {
            UniqueId = uniqueId;
            Name = name;
            DataType = dataType;
            Register = register;
            RegisterCount = registerCount;
            BitNumber = bitNumber;
            ReadFunction = readFunction;
            WriteFunction = writeFunction;
            StartReadingVariable = startReadingVariable;
            StartWritingVariable = startWritingVariable;
            RwStatusVariable = rwStatusVariable;
            Comment = comment;
            OwnerDevice = ownerDevice;
            WritedVariableToChanged = writedVariableToChanged;
        }

        public Guid UniqueId { get; }

        public string Name { get; }

        public VariableType DataType { get; }

        public uint Register { get; }

        public int RegisterCount { get; }

        public uint BitNumber { get; }

        public Rs485ReadFunction ReadFunction { get; }

        public Rs485WriteFunction WriteFunction { get; }

        /// <summary>
        /// The variable that starts a read; empty when reads are periodic.
        /// </summary>
        public Guid StartReadingVariable { get; }

        /// <summary>
        /// The variable that starts a write; empty when writes follow changes.
        /// </summary>
        public Guid StartWritingVariable { get; }

        /// <summary>
        /// The variable that gets the status of the exchange.
        /// </summary>
        public Guid RwStatusVariable { get; }

        public string Comment { get; }

        public Guid OwnerDevice { get; }

        public bool? WritedVariableToChanged { get; }
    }

    /// <summary>
    /// A loaded object refers to the RS-485 device <see cref="DeviceModelUId"/> through the field <see cref="FieldHandle"/>
    /// of <see cref="Target"/>, to be set once the device is loaded.
    /// </summary>
    public sealed class ReferenceToRs485DeviceDiscoveredEvent : DomainEvent
    {
        public ReferenceToRs485DeviceDiscoveredEvent(Guid deviceModelUId, object target, RuntimeFieldHandle fieldHandle)
        {
            DeviceModelUId = deviceModelUId;
            Target = target;
            FieldHandle = fieldHandle;
        }

        public Guid DeviceModelUId { get; }

        public object Target { get; }

        public RuntimeFieldHandle FieldHandle { get; }
    }

    /// <summary>
    /// A loaded object refers to the RS-485 interface <see cref="InterfaceModelUId"/> through the field
    /// <see cref="FieldHandle"/> of <see cref="Target"/>.
    /// </summary>
    public sealed class ReferenceToInterfaceDiscoveredEvent : DomainEvent
    {
        public ReferenceToInterfaceDiscoveredEvent(Guid interfaceModelUId, object target, RuntimeFieldHandle fieldHandle)
        {
            InterfaceModelUId = interfaceModelUId;
            Target = target;
            FieldHandle = fieldHandle;
        }

        public Guid InterfaceModelUId { get; }

        public object Target { get; }

        public RuntimeFieldHandle FieldHandle { get; }
    }

    /// <summary>
    /// A loaded RS-485 variable refers to the program variable <see cref="VariableUId"/> through the field
    /// <see cref="FieldHandle"/> of <see cref="Target"/>, and the variable gets <see cref="ReferenceToVariable"/> back.
    /// </summary>
    public sealed class ReferenceToVariableDiscoveredEvent : DomainEvent
    {
        public ReferenceToVariableDiscoveredEvent(Guid variableUId, RuntimeFieldHandle fieldHandle, object target,
            BaseReferenceToVariableDescriptor referenceToVariable)
        {
            VariableUId = variableUId;
            FieldHandle = fieldHandle;
            Target = target;
            ReferenceToVariable = referenceToVariable;
        }

        public Guid VariableUId { get; }

        public RuntimeFieldHandle FieldHandle { get; }

        public object Target { get; }

        public BaseReferenceToVariableDescriptor ReferenceToVariable { get; }
    }
}
