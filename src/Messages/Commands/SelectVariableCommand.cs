using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Asks the user to choose a project variable of one of the given types, starting from the current one.
    /// </summary>
    public sealed class SelectVariableCommand : Command
    {
        public Guid CurrentVariableId { get; }

        public VariableType[] VariableTypes { get; }

        public SelectVariableCommand(Guid currentVariableId, VariableType[] variableTypes)
        {
            CurrentVariableId = currentVariableId;
            VariableTypes = variableTypes;
        }
    }
}
