/*
 * Generates output code with one multiplexer element per parameter location. Outputs are grouped
 * first by device position on the bus, then by the parameter location of their index. The elements
 * live in the caller's dictionary, so a later call with outputs at a known location reuses the
 * element made earlier.
 */
using Owen.Compiling;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    public sealed class GenerateMultiplexerOfOutputsService
    {
        private readonly MultiplexerFactory _multiplexerFactory;
        private readonly FindContainerParameterLocationService _parameterLocationService;

        public GenerateMultiplexerOfOutputsService(MultiplexerFactory multiplexerFactory,
                                                   FindContainerParameterLocationService parameterLocationService)
        {
            _multiplexerFactory = multiplexerFactory;
            _parameterLocationService = parameterLocationService;
        }

        internal void ByOutputVariables(IEnumerable<BaseOutputVariableInfo> outputVariables, ProgramCode programCode, ICompiler containerErrors, Dictionary<ParameterLocation,MultiplexerElement> multiplexerElements, ISynchronizationContext context)
        {
            // The dictionary is keyed by location only, so if two bus positions map to the same
            // location, their groups share one element.
            foreach (var itemsByDevicePositionOnBus in outputVariables.GroupBy(item => item.GetGlobalVariableIndex().DevicePositionOnBus))
                foreach (var outputs in itemsByDevicePositionOnBus.GroupBy(item => _parameterLocationService.FindByOutputVariableIndex(item.GetGlobalVariableIndex())))
                {
                    // A new element is sized by the first group that reaches a location; three
                    // outputs give CreateFromOutputCount(3). Later groups at that key reuse it at
                    // that size.
                    if (!multiplexerElements.TryGetValue(outputs.Key, out var multiplexerElement))
                    {
                        multiplexerElement = _multiplexerFactory.CreateFromOutputCount(outputs.Count());
                        multiplexerElements.Add(outputs.Key, multiplexerElement);
                    }
                    // Each group's real variables are resolved against programCode and passed to
                    // the element in a single call.
                    multiplexerElement.GenerateVariable(outputs.Select(item => item.GetRealVariable(programCode)),
                                                        programCode,
                                                        containerErrors,
                                                        context);
                }
        }
    }
}
