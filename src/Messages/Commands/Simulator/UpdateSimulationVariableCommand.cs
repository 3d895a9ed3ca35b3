using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Simulator
{
    /// <summary>
    /// Sets the value of a project variable in the running simulation.
    /// </summary>
    public sealed class UpdateSimulationVariableCommand : Command
    {
        public Guid VariableUniqueId { get; }

        public string NewValue { get; }

        public UpdateSimulationVariableCommand(Guid variableUniqueId, string newValue)
        {
            VariableUniqueId = variableUniqueId;
            NewValue = newValue;
        }
    }
}
