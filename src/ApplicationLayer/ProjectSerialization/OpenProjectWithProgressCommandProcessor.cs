/*
 * Decorator in the open-project chain. It creates a progress view model, puts it on the command
 * and runs the next processor through the progress form, returning that form's task.
 */
using System.Threading.Tasks;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

/// <summary>
/// Opens the project under a progress form, which the later processors fill through the command's progress presenter.
/// </summary>
public sealed class OpenProjectWithProgressCommandProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
{
    private readonly IShowProgressForm _showProgressForm;
    private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;

    public OpenProjectWithProgressCommandProcessor(IShowProgressForm showProgressForm, IOpenProjectCommandProcessor<OpenProjectCommand> next)
    {
        _showProgressForm = showProgressForm;
        _next = next;
    }

    public Task<DrawingDocument> Handle(OpenProjectCommand command)
    {
        // The presenter must be on the command before the next handler runs, because later
        // processors report through it.
        var progress = new ProgressViewModel { Text = Resources.String643 };
        command.ProgressPresenter = progress;
        // The next processor runs inside the lambda that the form calls, not here.
        return _showProgressForm.Show(progress, Brand.Current.AppTitle, () => _next.Handle(command));
    }
}
