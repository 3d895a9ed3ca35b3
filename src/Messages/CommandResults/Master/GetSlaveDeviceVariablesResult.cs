/*
 * Returns a slave device's variables as an array of remote network variable data, stored as given
 * by the constructor and then read-only.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    /// <summary>
    /// The variables of a slave device.
    /// </summary>
    public sealed class GetSlaveDeviceVariablesResult : CommandResult
    {
        public RemoteNetworkVariableData[] Variables { get; }

        public GetSlaveDeviceVariablesResult(RemoteNetworkVariableData[] variables)
        {
            Variables = variables;
        }
    }
}
