using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Sent after the type of a variable read from a slave device has changed.
    /// </summary>
    public sealed class RemoteVariableTypeChangedEvent : Event
    {
        public VariableType Type { get; }

        public Guid VariableUniqueId { get; }

        /// <summary>
        /// The model of the variable in the slave device's description.
        /// </summary>
        public Guid VariableModelUniqueId { get; }

        public Guid DeviceUniqueId { get; }

        public RemoteVariableTypeChangedEvent(VariableType type, Guid variableUniqueId, Guid variableModelUniqueId, Guid deviceUniqueId)
        {
            Type = type;
            VariableUniqueId = variableUniqueId;
            VariableModelUniqueId = variableModelUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
