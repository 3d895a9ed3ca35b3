/*
 * Finds an integer node index inside a container descriptor by parameter id, variable, variable
 * location or description item.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.ProgrammableRelay;


namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IFindNodeIndexService
{
	/// <summary>
	/// Each lookup takes the container to search as its last argument, so one service can be used
	/// on any descriptor.
	/// </summary>
	int FindByParameterId(string parameterId, ContainerDescriptor containerDescriptor);
	int FindByVariable(BaseVariable variable, ContainerDescriptor containerDescriptor);
	int FindByVariableLocation(VariableLocation location, ContainerDescriptor containerDescriptor);
	int FindByDescriptor(DescriptionItem descriptor, ContainerDescriptor containerDescriptor);
}
