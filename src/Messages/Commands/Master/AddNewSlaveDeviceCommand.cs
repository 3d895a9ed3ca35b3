using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Adds a slave device for the master to poll.
    /// </summary>
    public sealed class AddNewSlaveDeviceCommand : Command
    {
        public SlaveDeviceData NewSlaveDevice { get; }

        public AddNewSlaveDeviceCommand(SlaveDeviceData newSlaveDevice)
        {
            NewSlaveDevice = newSlaveDevice;
        }
    }
}
