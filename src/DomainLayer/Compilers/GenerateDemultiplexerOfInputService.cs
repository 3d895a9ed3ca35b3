/*
 * Generates the code for an input variable through a demultiplexer element that is shared by all
 * input indexes with the same parameter location. Elements are cached in the caller's
 * DemultiplexerCollection. The first index of a range creates the element and registers it under
 * the whole range, and later indexes in that range reuse it.
 */
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

using System;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    public sealed class GenerateDemultiplexerOfInputService
    {
        private readonly DemultiplexerFactory _demultiplexerFactory;
        private readonly GenerateVariableIndexRangeService _variableIndexRangeService;
        private readonly FindContainerParameterLocationService _parameterLocationService;

        public GenerateDemultiplexerOfInputService(GenerateVariableIndexRangeService variableIndexRangeService,
                                                   FindContainerParameterLocationService parameterLocationService)
        {
            _variableIndexRangeService = variableIndexRangeService;
            _parameterLocationService = parameterLocationService;
            _demultiplexerFactory = new();
        }

        internal void ByInputIndex(GlobalVariableIndex index, int variableId, ProgramCode programCode, ICompiler compiler, DemultiplexerCollection demultiplexerCollection, ISynchronizationContext context)
        {
            var demultiplexerElement = GetDemultiplexerByInputIndex(index, demultiplexerCollection);
            // The variable is emitted through the shared element, whether it was just created or
            // found in the cache.
            demultiplexerElement.GenerateVariable(variableId, index, programCode, compiler, context);
        }

        private DemultiplexerElement GetDemultiplexerByInputIndex(GlobalVariableIndex index, DemultiplexerCollection demultiplexerCollection)
        {
            var element = demultiplexerCollection.GetDemultiplexerElement(index);
            if (element != default)
                return element;
            // An index with no range throws InvalidOperationException. Otherwise the new element
            // is sized from the range and stored under it, so the other indexes in that range find
            // it.
            var indexRange = _variableIndexRangeService.GetInputIndexesRangeWithSameParameterLocation(_parameterLocationService, index) ?? throw new InvalidOperationException();
            element = _demultiplexerFactory.CreateFromInputVariableIndexRange(indexRange);
            demultiplexerCollection.Add(indexRange, element);
            return element;
        }
    }
}
