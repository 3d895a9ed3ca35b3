/*
 * Immutable command naming, by unique id, a slave device and the variable to remove from it.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Removes a variable from a slave device.
    /// </summary>
    public sealed class RemoveVariableFromSlaveDeviceCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public Guid VariableUniqueId { get; }

        /// <summary>
        /// Both ids are stored unchecked; nothing here ties the variable to the device.
        /// </summary>
        public RemoveVariableFromSlaveDeviceCommand(Guid deviceUniqueId, Guid variableUniqueId)
        {
            DeviceUniqueId = deviceUniqueId;
            VariableUniqueId = variableUniqueId;
        }
    }
}
