/*
 * Stores a RollingBackContainerModel for one device instance UID and container name in the
 * container change model repository. RemoveRollingBackContainerModelCommand deletes the entry for
 * the same pair through the same repository interface.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands
{
    public sealed class AddRollingBackContainerModelCommand : IWhenNoContainerChangesCommand
    {
        private readonly IContainerChangeModelRepository _containerChangeModelsRepository;

        public AddRollingBackContainerModelCommand(IContainerChangeModelRepository containerChangeModelRepository)
        {
            _containerChangeModelsRepository = containerChangeModelRepository;
        }

        public void Execute(Guid deviceInstanceUId, string containerName)
        {
            _containerChangeModelsRepository.StoreRollingBackContainerModel(
                new RollingBackContainerModel(deviceInstanceUId, containerName));
        }
    }

}
