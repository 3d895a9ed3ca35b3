using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Sent after a variable read from a slave device has been renamed.
    /// </summary>
    public sealed class RemoteVariableNameChangedEvent : Event
    {
        public string Name { get; }

        public Guid VariableUniqueId { get; }

        /// <summary>
        /// The model of the variable in the slave device's description.
        /// </summary>
        public Guid VariableModelUniqueId { get; }

        public Guid DeviceUniqueId { get; }

        public RemoteVariableNameChangedEvent(string name, Guid variableUniqueId, Guid variableModelUniqueId, Guid deviceUniqueId)
        {
            Name = name;
            VariableUniqueId = variableUniqueId;
            VariableModelUniqueId = variableModelUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
