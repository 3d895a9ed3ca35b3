using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
    /// <summary>
    /// Sent after a variable has been removed from a slave device.
    /// </summary>
    public sealed class RemoteVariableModelRemovedEvent : Event
    {
        public Guid VariableUniqueId { get; }

        public RemoteVariableModelRemovedEvent(Guid variableUniqueId)
        {
            VariableUniqueId = variableUniqueId;
        }
    }
}
