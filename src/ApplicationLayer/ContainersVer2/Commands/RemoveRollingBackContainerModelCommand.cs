/*
 * Deletes the RollingBackContainerModel stored for a device instance UID and container name,
 * undoing what AddRollingBackContainerModelCommand stores. Both implement
 * IWhenNoContainerChangesCommand and use the same repository interface.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands
{
    public sealed class RemoveRollingBackContainerModelCommand : IWhenNoContainerChangesCommand
    {
        private readonly IContainerChangeModelRepository _containerChangeModelsRepository;

        public RemoveRollingBackContainerModelCommand(IContainerChangeModelRepository containerChangeModelRepository)
        {
            _containerChangeModelsRepository = containerChangeModelRepository;
        }

        public void Execute(Guid deviceInstanceUId, string containerName)
        {
            _containerChangeModelsRepository.RemoveRollingBackContainerModel(deviceInstanceUId, containerName);
        }
    }

}
