using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Replaces the settings of a slave device.
    /// </summary>
    public sealed class UpdateSlaveDeviceCommand : Command
    {
        public SlaveDeviceData SlaveDevice { get; }

        public UpdateSlaveDeviceCommand(SlaveDeviceData slaveDevice)
        {
            SlaveDevice = slaveDevice;
        }
    }
}
