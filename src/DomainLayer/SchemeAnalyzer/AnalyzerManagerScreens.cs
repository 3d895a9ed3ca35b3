/*
 * Analyzer step that compiles the visualization module against the builder facade and installs the
 * result as the facade's visual root; a null module is rejected at construction.
 */
using System;
using Owen.ExternalInterfaces;
using Owen.General.Interfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    public sealed class AnalyzerManagerScreens : BaseAnalyzer
    {
        private readonly IModuleVisualization _module;

        public AnalyzerManagerScreens(IModuleVisualization module)
        {
            _module = module ?? throw new ArgumentNullException(nameof(module));
        }

        internal override void Analyze(IBuilderFacade buildingFacade)
        {
            buildingFacade.SetVisualRoot(_module.Compiling(buildingFacade));
        }
    }
}
