/*
 * Queries linker entries for modifiers by container name, optionally narrowed by node index or
 * node value. It also returns default-value modifiers at a link point and the variable names in a
 * container.
 */
using Owen.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface ILinkerEntriesRepository
{
	IEnumerable<Modifier> GetModifiersByContainerName(string containerName);
	IEnumerable<Modifier> GetDefaultValueModifierByLinkPoint(LinkPoint linkPoint);
	IEnumerable<string> GetVariableNamesByContainerName(string containerName);
	IEnumerable<Modifier> GetModifiersByContainerNameAndNodeIndex(string containerName, int nodeIndex);
	IEnumerable<Modifier> GetModifiersByContainerNameAndNodeValue(string containerName, string nodeValue);
}
