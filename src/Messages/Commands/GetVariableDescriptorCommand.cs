using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Asks for the project variable with the given identifier.
    /// </summary>
    public sealed class GetVariableDescriptorCommand : Command
    {
        public Guid VariableUniqueId { get; }

        public GetVariableDescriptorCommand(Guid variableUniqueId)
        {
            VariableUniqueId = variableUniqueId;
        }
    }
}
