using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

/// <summary>
/// Finds the index of a node of a container: the position of its "NODE" item among all the "NODE" items of the
/// node catalogs, in the order <see cref="FindNodeValueService"/> reads them. -1 when no node matches.
/// </summary>
public sealed class FindNodeIndexService : IFindNodeIndexService
{
	/// <summary>
	/// The node whose DESCRIPTOR names the descriptor of the parameter; -1 when the container has no descriptor
	/// with this id.
	/// </summary>
	public int FindByParameterId(string parameterId, ContainerDescriptor containerDescriptor)
	{
		var descriptorSection = new FindDescriptorSectionService().FindByParameterId(parameterId, containerDescriptor.GetDescriptorsSections());

		return descriptorSection is null ? -1 : FindByDescriptorName(descriptorSection.Name, containerDescriptor);
	}

	/// <summary>
	/// The node that holds the address of the variable in a property its storage can write.
	/// </summary>
	public int FindByVariable(BaseVariable variable, ContainerDescriptor containerDescriptor) =>
		IndexOf(containerDescriptor, new NodeThatDescribeVariableSpecification(variable, containerDescriptor).IsSatisfied);

	public int FindByVariableLocation(VariableLocation location, ContainerDescriptor containerDescriptor) =>
		IndexOf(containerDescriptor, new NodeThatDescribeVariableSpecification(location, containerDescriptor).IsSatisfied);

	public int FindByDescriptor(DescriptionItem descriptor, ContainerDescriptor containerDescriptor) =>
		FindByDescriptorName(descriptor.OpeningAttributes, containerDescriptor);

	private static int FindByDescriptorName(string descriptorName, ContainerDescriptor containerDescriptor) =>
		IndexOf(containerDescriptor, item => string.Equals(item.GetPropertyValue("DESCRIPTOR"), descriptorName, StringComparison.Ordinal));

	private static int IndexOf(ContainerDescriptor containerDescriptor, Func<DescriptionItem, bool> predicate)
	{
		var index = 0;
		foreach (var node in GetNodes(containerDescriptor))
		{
			if (predicate(node))
				return index;
			index++;
		}

		return -1;
	}

	/// <summary>The "NODE" items of every node catalog and sub-catalog, in document order.</summary>
	internal static IEnumerable<DescriptionItem> GetNodes(ContainerDescriptor containerDescriptor) =>
		containerDescriptor.GetNodeCatalogs().GetItemWithChildren().GetNodes("NODE");
}
