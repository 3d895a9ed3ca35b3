using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// The program of the project as it is built into memory only (nothing is written to a file or the device): the
    /// project, and the presenter that runs its compilations one at a time.
    /// </summary>
    internal sealed class ProgramFileMemoryAdapter
    {
        private readonly FormPresenter _presenter;

        public ProgramFileMemoryAdapter(DrawingDocument project, FormPresenter presenter)
        {
            Project = project;
            _presenter = presenter;
        }

        public DrawingDocument Project { get; }

        /// <summary>A compiler of the project over its main view, which shows the resources it uses.</summary>
        public BaseCompiler CreateCompiler()
        {
            return Project.CreateCompiler(Project.GetMainView() as DrawingView, true);
        }

        /// <summary>Compiles into memory; a newer build cancels this one.</summary>
        public Task BuildAsync(BaseCompiler compiler, CancellationToken cancellationToken)
        {
            return _presenter.RunCompilerWithCancellation(compiler, cancellationToken);
        }
    }
}
