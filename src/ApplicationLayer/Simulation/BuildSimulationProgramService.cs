/*
 * Compiles a drawing for simulation and gathers what the simulator needs from the compiled
 * elements. A callback run for each compiled element tracks the cycle-time arbiter with the
 * smallest minimum cycle time below the simulation's maximum. The same callback collects the
 * elements that belong to the given document and gathers the variables that satisfy the
 * external-reference specification. Once compiling ends, the chosen arbiter, possibly null, is
 * handed to the caller. For a project document the simulation variable repository is then refilled
 * from the gathered variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
	internal sealed class BuildSimulationProgramService
	{
		private readonly ISimulationVariableRepository _variableRepository;
		private readonly IExtractFromElementService _extractFromElementService;

		public BuildSimulationProgramService(
			ISimulationVariableRepository variableRepository,
			IExtractFromElementService extractFromElementService)
		{
			_variableRepository = variableRepository;
			_extractFromElementService = extractFromElementService;
		}

		public async Task<ProgramItem> Build(Stream stream, ICloneable document, ICollection<Element> assembledElements,
			Action<ICycleTimeArbiter> setArbiterWithMinCycleTime,
			DrawingSimulationService simulationService,
			ISimulationModeCompiler compiler, CancellationToken cancellationToken)
		{
			// The compile may be done before it is awaited; yielding first lets what was queued on
			// this thread before the build (the stop notification of the compiler that a reset
			// replaces) run before the caller installs the program built here.
			await Task.Yield();
			var maxTimeCycle = simulationService.MaxTimeCycle;
			ICycleTimeArbiter arbiterWithMinCycleTime = null;
			var actualVariableInfos = new List<BaseVariableInfo>();

			var varaibleSpecification = new VariableWithAnyExternalReferences();

			var programItem = await compiler.CompilingAsync(stream, false, cancellationToken, element =>
				{
					if (element is ICycleTimeArbiter arbiter)
					{
						var arbiterMinCycleTime = arbiter.GetSimulatorMinCycleTime();

						// Starting from a MaxTimeCycle of 100, an arbiter with minimum 50 is
						// chosen and lowers the bound to 50; a later one with 80 is then skipped.
						// So the smallest one wins, and none is chosen if all are at least 100.
						if (maxTimeCycle > arbiterMinCycleTime)
						{
							arbiterWithMinCycleTime = arbiter;
							maxTimeCycle = arbiterMinCycleTime;
						}
					}

					if (element.Drawing == document)
					{
						assembledElements.Add(element);
					}

					actualVariableInfos.AddRange(_extractFromElementService
						.GetNonVirtualVariables(element as IVariableDescriptorContainer)
						.Where(varaibleSpecification.IsSatisfied));
				})
				.WithAggregatedExceptions();

			setArbiterWithMinCycleTime?.Invoke(arbiterWithMinCycleTime);

			if (ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType()))
			{
				_variableRepository.Clear();
				// Distinct drops variables gathered more than once, so each is stored once, bound
				// to its variable in the compiled program.
				foreach (var variableInfo in actualVariableInfos.Distinct())
				{
					_variableRepository.Store(variableInfo, variableInfo.GetRealVariable(programItem.Program));
				}
			}

			return programItem;
		}
	}
}
