/*
 * Finds the property section for a descriptor section in a container, or picks a description item
 * from property nodes by direction, type name and size.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

public interface IFindParameterPropertyService
{
    PropertySection FindByDescriptorSection(DescriptorSection descriptorSection, ContainerDescriptor containerDescriptor);
    DescriptionItem FindBy(bool isInput, string typeName, int typeSize, IEnumerable<DescriptionItem> propertyNodes);
}
