// Stand-in for the extension modules library's event raised while a project loads (AQteck.DeviceModules.Models).
using Owen.General;
using Owen.ProgrammableRelay;

namespace AQteck.DeviceModules.Models
{
    /// <summary>
    /// A loaded module channel refers to the program variable <see cref="VariableUId"/> through the field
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
