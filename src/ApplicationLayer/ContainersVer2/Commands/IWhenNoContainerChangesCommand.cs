/*
 * Command run for one container, given a device instance id and container name.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;

public interface IWhenNoContainerChangesCommand
{
    void Execute(Guid deviceInstanceUId, string containerName);
}
