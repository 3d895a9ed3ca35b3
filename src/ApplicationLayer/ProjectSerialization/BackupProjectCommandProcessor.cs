using System.Threading.Tasks;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

/// <summary>
/// Keeps a copy of a project that an older version of the program saved, in a backup folder beside it, before the
/// project is opened and saved again in the current format.
/// </summary>
public sealed class BackupProjectCommandProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
{
    private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;
    private readonly SaveProjectAsBackupService _saveProjectAsBackup;

    public BackupProjectCommandProcessor(IOpenProjectCommandProcessor<OpenProjectCommand> next, ICopyFileService copyFileService)
    {
        _next = next;
        _saveProjectAsBackup = new SaveProjectAsBackupService(copyFileService);
    }

    public async Task<DrawingDocument> Handle(OpenProjectCommand command)
    {
        using (DomainEvents.RegisterHandler<ProjectWasSavedInLowerVersionOfApplicationEvent>(ev =>
                   _saveProjectAsBackup.SaveByVersion(ev.ProjectVersion, command.FileName, command.MessageStreamOut)))
        {
            return await _next.Handle(command).WithAggregatedExceptions();
        }
    }
}
