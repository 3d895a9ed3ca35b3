using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

/// <summary>
/// Asks where a project saved "as" (or never saved) goes, and saves it there in the current format; the project then
/// goes by that file and comes first among the recent projects. Other saves pass unchanged.
/// </summary>
public sealed class SaveProjectAsCommandProcessor : ISaveProjectCommandProcessor
{
    private readonly IShowSaveFileDialog _showSaveFileDialog;
    private readonly ISerializationView _mainView;
    private readonly ISaveProjectCommandProcessor _next;

    public SaveProjectAsCommandProcessor(IShowSaveFileDialog showSaveFileDialog, ISerializationView mainView, ISaveProjectCommandProcessor next)
    {
        _showSaveFileDialog = showSaveFileDialog;
        _mainView = mainView;
        _next = next;
    }

    /// <exception cref="System.OperationCanceledException">The user closed the dialog without a file.</exception>
    public async Task Handle(SaveProjectCommand command)
    {
        if (!command.SaveAs)
        {
            await _next.Handle(command);
            return;
        }

        var fileName = _showSaveFileDialog.Show(Resources.String21, Resources.String14 + " (*.owle)|*.owle", Filter.Unknown, _mainView.Window);
        command.Project.FileName = fileName;
        await _next.Handle(command.ChangeProject(command.Project, StorageFormat.Json));
        ConfigApplication.Instance.AddRecentFile(_mainView as Form1, fileName);
    }
}
