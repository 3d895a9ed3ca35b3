/*
 * Stores and loads container descriptors by name, keeps the logic container apart from the others,
 * and filters containers through a specification over their description.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.General;
using Owen.ProgrammableRelay.Containers;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IContainerRepository
{
	ContainerDescriptor LoadContainerByName(string containerName);
	ContainerDescriptor LoadLogicContainer();
	void StoreContainer(ContainerDescriptor containerDescriptor);
	void StoreLogicContainer(ContainerDescriptor logicDescriptor);

	IEnumerable<ContainerDescriptor> LoadContainersBySpecification(
		ISpecification<ContainerDescription> specification);
}
