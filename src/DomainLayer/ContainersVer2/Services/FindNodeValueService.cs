using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

/// <summary>
/// Reads the VALUE of the node at an index found by <see cref="FindNodeIndexService"/>: the name a link writes after
/// the index (its attribute holds the node's address).
/// </summary>
public sealed class FindNodeValueService : IFindNodeValueService
{
	/// <summary>
	/// A negative index or one past the last node throws <see cref="ArgumentOutOfRangeException"/>.
	/// </summary>
	public string FindByNodeIndex(int index, ContainerDescriptor containerDescriptor)
	{
		var node = index < 0 ? null : FindNodeIndexService.GetNodes(containerDescriptor).ElementAtOrDefault(index);

		return node?.GetPropertyValue("VALUE") ?? throw new ArgumentOutOfRangeException(nameof(index));
	}
}
