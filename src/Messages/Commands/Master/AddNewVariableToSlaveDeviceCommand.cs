/*
 * Immutable message that pairs a slave device's identifier with the variable to add to it; both
 * values are fixed at construction.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Adds a variable to a slave device.
    /// </summary>
    public sealed class AddNewVariableToSlaveDeviceCommand : Command
    {
        /// <summary>
        /// Identifies which slave device receives the variable.
        /// </summary>
        public Guid DeviceUniqueId { get; }

        public RemoteNetworkVariableData Variable { get; }

        public AddNewVariableToSlaveDeviceCommand(Guid deviceUniqueId, RemoteNetworkVariableData variable)
        {
            DeviceUniqueId = deviceUniqueId;
            Variable = variable;
        }
    }
}
