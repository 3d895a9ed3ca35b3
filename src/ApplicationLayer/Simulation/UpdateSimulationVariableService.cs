/*
 * Queues a user-entered value for a simulation variable. The variable is looked up by its unique
 * id and, if found, an UpdateVariableValueCommand is added as a before-compile command, so the
 * value is applied when that command runs rather than at once.
 */
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Simulation;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class UpdateSimulationVariableService
    {
        private readonly ISimulationVariableRepository _variableRepository;

        public UpdateSimulationVariableService(ISimulationVariableRepository variableRepository)
        {
            _variableRepository = variableRepository ?? throw new ArgumentNullException(nameof(variableRepository));
        }

        public void UpdateByVariableInfo(Guid variableInfoUId, string newValue, IAddCompileCommandService addCompileCommandService)
        {
            // An empty id is rejected, while an unknown id is silently ignored.
            if (Equals(Guid.Empty, variableInfoUId))
                throw new ArgumentException(nameof(variableInfoUId));

            var variable = _variableRepository.GetByUniqueId(variableInfoUId);

            if (variable != default)
                addCompileCommandService.AddBeforeCompileCommand(new UpdateVariableValueCommand(variable, newValue));
        }
    }
}
