using System.Collections.Generic;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    /// <summary>
    /// The device itself as a slave on the network: name, address, variables and the order of bytes and registers.
    /// </summary>
    public sealed class GetSelfDeviceResult : CommandResult
    {
        public string Name { get; }

        public int Address { get; }

        public IEnumerable<NetworkVariableData> Variables { get; }

        public bool IsElderByteForward { get; }

        public bool IsElderRegisterForward { get; }

        public GetSelfDeviceResult(string name, int address, IEnumerable<NetworkVariableData> variables, bool isElderByteForward, bool isElderRegisterForward)
        {
            Name = name;
            Address = address;
            Variables = variables;
            IsElderByteForward = isElderByteForward;
            IsElderRegisterForward = isElderRegisterForward;
        }
    }
}
