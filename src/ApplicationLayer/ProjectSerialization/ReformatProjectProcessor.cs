using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

/// <summary>
/// Converts a project of the old binary format (".owl") to the current one in a file of a free ".owle" name beside it,
/// with the converter that comes with the program, and opens the converted project; other projects pass unchanged.
/// </summary>
public sealed class ReformatProjectProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
{
    private readonly ISerializationView _mainView;
    private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;
    private readonly IGetAvailableFileNameService _getAvailableFileNameService;

    public ReformatProjectProcessor(ISerializationView mainView, IOpenProjectCommandProcessor<OpenProjectCommand> next,
        IGetAvailableFileNameService getAvailableFileNameService)
    {
        _mainView = mainView;
        _next = next;
        _getAvailableFileNameService = getAvailableFileNameService;
    }

    /// <exception cref="FileNotFoundException">The converter is not beside the program.</exception>
    public async Task<DrawingDocument> Handle(OpenProjectCommand command)
    {
        if (command.StorageFormat != StorageFormat.Binary)
            return await _next.Handle(command);

        command.ProgressPresenter.Text = Resources.ReformatProject_Progress;
        var fileName = _getAvailableFileNameService.Get(Path.ChangeExtension(command.FileName, ".owle"));
        try
        {
            await new RunProjectJsonConverter().Run(command.FileName, fileName, command.MessageStreamOut);
        }
        catch (Win32Exception exception)
        {
            throw new FileNotFoundException(Resources.ReformatProject_ProjectHsonConverterNotFound, exception);
        }

        return await _next.Handle(new OpenProjectCommand(StorageFormat.Json, fileName, command.MessageStreamOut,
            command.LoadVisualizationModuleService, command.SerializationPresenter, command.ProgressPresenter));
    }
}
