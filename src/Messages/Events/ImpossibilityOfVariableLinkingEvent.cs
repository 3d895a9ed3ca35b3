using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Sent when a visualization element cannot be bound to a project variable; carries the reason.
    /// </summary>
    public sealed class ImpossibilityOfVariableLinkingEvent : Event
    {
        public Guid TargetUniqueId { get; }

        public Guid VariableUniqueId { get; }

        public string Message { get; }

        public ImpossibilityOfVariableLinkingEvent(Guid targetUniqueId, Guid variableUniqueId, string message)
        {
            TargetUniqueId = targetUniqueId;
            VariableUniqueId = variableUniqueId;
            Message = message;
        }
    }
}
