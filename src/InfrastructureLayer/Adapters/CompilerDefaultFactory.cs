/*
 * Builds the general-purpose compiler for a drawing view. The factory keeps the form, generator
 * factory and both repositories it receives at construction, and passes them, with the view and
 * device description of each call, to a new Compiler.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class CompilerDefaultFactory : ICompilerFactory
    {
        private readonly IFormView _formMain;
        private readonly GeneratorBaseFactory _generatorFactory;

        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public CompilerDefaultFactory(IFormView formMain, GeneratorBaseFactory generatorFactory,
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
			// A new Compiler is created on every call, so compilers share only the injected
			// collaborators and no per-compilation state through this factory.
			return new Compiler(view, deviceDescription, _generatorFactory, _formMain, _projectSettingsModelRepo, _drawingDocumentRepo);
        }
    }
}
