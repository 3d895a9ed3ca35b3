/*
 * Loads template container descriptors by name, synchronously or asynchronously, and the logic
 * container; each load takes a device description repository. Clear empties it.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IContainerTemplateRepository
{
	ContainerDescriptor LoadContainerByName(string containerName,
		IDeviceDescriptionRepository deviceDescriptionRepository);
	Task<ContainerDescriptor> LoadContainerByNameAsync(string containerName,
		IDeviceDescriptionRepository deviceDescriptionRepository);
	ContainerDescriptor LoadLogicContainer(IDeviceDescriptionRepository deviceDescriptionRepo);
	void Clear();
}
