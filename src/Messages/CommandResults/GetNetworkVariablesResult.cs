using System.Collections.Generic;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    /// <summary>
    /// The network variables of the device itself.
    /// </summary>
    public sealed class GetNetworkVariablesResult : CommandResult
    {
        public IEnumerable<NetworkVariableData> Variables { get; }

        public GetNetworkVariablesResult(IEnumerable<NetworkVariableData> variables)
        {
            Variables = variables;
        }
    }
}
