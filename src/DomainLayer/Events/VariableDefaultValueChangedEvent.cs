/*
 * Domain event carrying a variable's new default value and its UId. Canceled is the only settable
 * property, so a handler can mark the change as canceled.
 */
using Owen.General;
using System;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class VariableDefaultValueChangedEvent : DomainEvent
{
    public object DefaultValue { get; }
    public Guid VariableInfoUId { get; }
    public bool Canceled { get; set; }

    internal VariableDefaultValueChangedEvent(object defaultValue, 
                                              Guid variableInfoUId)
    {
        DefaultValue = defaultValue;
        VariableInfoUId = variableInfoUId;
    }
}
