using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Sent after the type of a project variable has changed.
    /// </summary>
    public sealed class VariableTypeChangedEvent : Event
    {
        public VariableType Type { get; }

        public Guid VariableUniqueId { get; }

        public VariableTypeChangedEvent(VariableType type, Guid variableUniqueId)
        {
            Type = type;
            VariableUniqueId = variableUniqueId;
        }
    }
}
