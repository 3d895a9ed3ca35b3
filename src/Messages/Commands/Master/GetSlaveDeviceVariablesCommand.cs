using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Asks for the variables of a slave device.
    /// </summary>
    public sealed class GetSlaveDeviceVariablesCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public GetSlaveDeviceVariablesCommand(Guid deviceUniqueId)
        {
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
