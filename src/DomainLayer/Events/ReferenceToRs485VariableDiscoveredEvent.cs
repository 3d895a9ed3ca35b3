/*
 * Domain event locating a field, by object and RuntimeFieldHandle, that refers to the Rs485
 * variable model with the given Guid; a default handle is refused with ArgumentNullException.
 */
using Owen.General;
using System;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class ReferenceToRs485VariableDiscoveredEvent : DomainEvent
{
    public Guid VariableModelUId { get; }

    public RuntimeFieldHandle FieldHandle { get; }
    public object Target { get; }

    public ReferenceToRs485VariableDiscoveredEvent(Guid variableModelUId,
        RuntimeFieldHandle fieldHandle, object target)
    {
        if (fieldHandle == default)
            throw new ArgumentNullException("fieldHandle");

        VariableModelUId = variableModelUId;
        FieldHandle = fieldHandle;
        Target = target;
    }
}
