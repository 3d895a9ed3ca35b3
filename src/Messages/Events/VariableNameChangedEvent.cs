using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Sent after a project variable has been renamed.
    /// </summary>
    public sealed class VariableNameChangedEvent : Event
    {
        public string Name { get; }

        public Guid VariableUniqueId { get; }

        public VariableNameChangedEvent(string name, Guid variableUniqueId)
        {
            Name = name;
            VariableUniqueId = variableUniqueId;
        }
    }
}
