/*
 * Immutable command naming, by unique id, the slave device to remove, set once in the constructor.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Removes a slave device.
    /// </summary>
    public sealed class RemoveSlaveDeviceCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public RemoveSlaveDeviceCommand(Guid deviceUniqueId)
        {
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
