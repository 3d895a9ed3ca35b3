/*
 * Produces the container name used for a device instance. The unchanged name is returned when the
 * instance's container modificator is 0. Otherwise the name is built from the base name and that
 * modificator.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using Owen.DeviceContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public class GenerateContainerInstanceNameService : IGenerateContainerNameService
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

    public GenerateContainerInstanceNameService(IProjectSettingsModelRepository projectSettingsModelRepository)
    {
        _projectSettingsModelRepository = projectSettingsModelRepository;
    }

    public string GenerateByDeviceInstanceUId(Guid modelId, string containerName)
    {
        IDeviceInstance instance = _projectSettingsModelRepository.GetDeviceInstancelById(modelId);
        if (instance.ContainerModificator == 0)
        {
            // A modificator of 0 marks the base instance, so its containers keep their template
            // names.
            return containerName;
        }

        return DescriptionItem.CreateInstanceContainerName(containerName, instance.ContainerModificator);
    }
}
