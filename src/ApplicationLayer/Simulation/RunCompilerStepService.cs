/*
 * Runs one simulation step and reports its results through the event aggregator. While the step
 * runs, a domain-event handler collects each changed variable that the repository can map to a
 * simulation variable. After the step completes, a StepWasRunEvent is published, then one
 * VariableValueChangedEvent that carries all collected values in the order they were raised, so a
 * variable that changed several times appears several times.
 */
using CommandProcessor;
using Owen.Compiling;
using Owen.General;

using ProgramRelayFbd.Messages.Events.Simulator;

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using ProgramRelayFBD.DomainLayer.Compilers;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class RunCompilerStepService
    {
        private readonly ISimulationVariableRepository _variableRepository;
        private readonly IEventAggregator _eventAggregator;

        public RunCompilerStepService(
            ISimulationVariableRepository variableRepository, 
            IEventAggregator eventAggregator)
        {
            _variableRepository = variableRepository;
            _eventAggregator = eventAggregator;
        }

        public async Task Run(ISimulationModeCompiler compiler, ProgramItem programItem, CancellationToken token)
        {
            var values = new List<(System.Guid variableInfoUId, object value)>();

            // The handler lives only for this call because its registration is disposed when Run
            // returns; changes to variables the repository does not know are dropped.
            using var variableValueChanged = DomainEvents.RegisterHandler(delegate (Owen.ProgrammableRelay.VariableValueChangedEvent ev)
            {
                var variableInfo = _variableRepository.GetByRealVariable(ev.Variable);
                if (variableInfo != default)
                    values.Add((variableInfo.UniqueId, ev.Value));
            });

            await compiler.StepRunning(programItem, token).WithAggregatedExceptions();

            _eventAggregator.Publish(new StepWasRunEvent());

            if (values.Count > 0)
                _eventAggregator.Publish(new VariableValueChangedEvent(values.Select(item => new VariableValue(item.value, item.variableInfoUId))));
        }
    }
}
