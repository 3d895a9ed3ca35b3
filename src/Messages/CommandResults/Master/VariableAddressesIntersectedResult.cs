using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    /// <summary>
    /// The new address overlaps the addresses of other variables of the slave device.
    /// </summary>
    public sealed class VariableAddressesIntersectedResult : CommandResult
    {
        public string Message { get; }

        public Guid[] IntersectedVariableGuids { get; }

        public VariableAddressesIntersectedResult(string message, Guid[] intersectedVariableGuids)
        {
            Message = message;
            IntersectedVariableGuids = intersectedVariableGuids;
        }
    }
}
