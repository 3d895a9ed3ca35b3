/*
 * Reads the string value of the node at an index in a container descriptor.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IFindNodeValueService
{
    string FindByNodeIndex(int index, ContainerDescriptor containerDescriptor);
}
