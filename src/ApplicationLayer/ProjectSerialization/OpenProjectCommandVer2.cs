/*
 * Extends the open-project command with a dynamic in/out proxy, copying every value of an existing
 * command, including its already-substituted progress presenter.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public class OpenProjectCommandVer2 : OpenProjectCommand
{
    public IDynamicInOutProxy DynamicInOutProxy { get; }

    public OpenProjectCommandVer2(OpenProjectCommand command, IDynamicInOutProxy dynamicInOutProxy)
        : base(command.StorageFormat, command.FileName, command.MessageStreamOut, command.LoadVisualizationModuleService, command.SerializationPresenter, command.ProgressPresenter)
    {
        DynamicInOutProxy = dynamicInOutProxy;
    }
}
