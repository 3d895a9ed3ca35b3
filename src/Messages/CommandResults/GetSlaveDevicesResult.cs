using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    /// <summary>
    /// The slave devices the master polls.
    /// </summary>
    public sealed class GetSlaveDevicesResult : CommandResult
    {
        public SlaveDeviceData[] SlaveDevices { get; }

        public GetSlaveDevicesResult(SlaveDeviceData[] slaveDevices)
        {
            SlaveDevices = slaveDevices;
        }
    }
}
