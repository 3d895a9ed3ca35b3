using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
    /// <summary>
    /// Sent when variables of a slave device occupy the same registers; it names the variables and the device.
    /// </summary>
    public sealed class RemoteVariablesIntersectedEvent : Event
    {
        public RemoteNetworkVariableData[] Variables { get; }

        public Guid DeviceUniqueId { get; }

        public RemoteVariablesIntersectedEvent(RemoteNetworkVariableData[] variables, Guid deviceUniqueId)
        {
            Variables = variables;
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
