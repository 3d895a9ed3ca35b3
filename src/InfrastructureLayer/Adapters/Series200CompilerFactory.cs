/*
 * Builds a CompilerSeries200 for a drawing view from the collaborators stored at construction plus
 * a set of scheme analyzers. The analyzers come from the iterator GetAnalyzers. The main form's
 * presenter is read when CreateCompiler runs, but its visualization module is checked only when
 * the compiler enumerates the sequence. That check decides whether screen analysis is included.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.Series200;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class Series200CompilerFactory : ICompilerFactory
    {
        private readonly IFormView _formMain;
        private readonly GeneratorBaseFactory _generatorFactory;

        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public Series200CompilerFactory(IFormView formMain, GeneratorBaseFactory generatorFactory,
                                        IProjectSettingsModelRepository projectSettingsModelRepo,
                                        IDrawingDocumentRepository drawingDocumentRepo)
        {
            _formMain = formMain;
            _generatorFactory = generatorFactory;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        public BaseCompiler CreateCompiler(DrawingView view, Owen.ProgrammableRelay.DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
        {
            // _formMain.Presenter is evaluated eagerly as the argument, so the form must already
            // have a presenter when a compiler is requested.
            return new CompilerSeries200(view, deviceDescription, _generatorFactory, GetAnalyzers(_formMain.Presenter), _formMain, _projectSettingsModelRepo, _drawingDocumentRepo);
		}
        /// <summary>
        /// Iterator method: no code runs until the caller enumerates, and each enumeration creates
        /// new analyzer instances. With a visualization module it yields three analyzers; without
        /// one it yields two, the Modbus master and device modules analyzers.
        /// </summary>
        private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
        {
            var visualizationModule = mainPresenter.VisualizationModule;

            // Screen analysis needs the visualization module, so the analyzer is left out instead
            // of being built with null.
            if (visualizationModule is not null)
            {
                yield return new AnalyzerManagerScreens(visualizationModule);
            }
            yield return new AnalyzerMasterModbus();
            yield return new DeviceModulesAnalyzer();
        }
    }
}
