using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

/// <summary>
/// Asks where a project saved "as" (or never saved) goes, and saves it there in the current format; the project then
/// goes by that file and comes first among the recent projects; a refused save leaves it the file it had. Other saves
/// pass unchanged.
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
        // A project with no file name has no format (DetermineStorageFormat): it is saved "as" too.
        if (!command.SaveAs && command.Format != StorageFormat.None)
        {
            await _next.Handle(command);
            return;
        }

        var fileName = _showSaveFileDialog.Show(Resources.String21, Resources.String14 + " (*.owle)|*.owle", Filter.Unknown, _mainView.Window);
        var previousFileName = command.Project.FileName;
        // The next processors write the file the project goes by.
        command.Project.FileName = fileName;
        try
        {
            await _next.Handle(command.ChangeProject(command.Project, StorageFormat.Json));
        }
        catch
        {
            command.Project.FileName = previousFileName;
            throw;
        }
        ConfigApplication.Instance.AddRecentFile(_mainView as Form1, fileName);
    }
}
