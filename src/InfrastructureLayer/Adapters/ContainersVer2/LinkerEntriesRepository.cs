/*
 * Answers queries over a linker file's description items, using the single LINKS node and the
 * single CONTAINERS node. A container name is first turned into variable names: the CONTAINERS
 * properties whose value equals that name. Links whose link-point container name matches one of
 * those variable names are then selected, optionally narrowed by node index or node value, and
 * their modifiers are returned.
 */
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;

using ProgramRelayFBD.DomainLayer.ContainersVer2;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public class LinkerEntriesRepository : ILinkerEntriesRepository
	{
		private readonly DescriptionItem _links;
		private readonly DescriptionItem _containers;

		public LinkerEntriesRepository(IEnumerable<DescriptionItem> linkerFileDescriptionItems)
		{
			// The input is materialised so that the two GetNodes calls enumerate the same items
			// rather than running the source sequence twice.
			linkerFileDescriptionItems = linkerFileDescriptionItems.ToList();
			// Exactly one node is required. A missing node throws here, and SingleOrDefault also
			// throws if there are two.
			_links = linkerFileDescriptionItems.GetNodes("LINKS").SingleOrDefault() ?? throw new InvalidOperationException();
			_containers = linkerFileDescriptionItems.GetNodes("CONTAINERS").SingleOrDefault() ?? throw new InvalidOperationException();
		}

		public IEnumerable<Modifier> GetModifiersByContainerName(string containerName)
		{
			var variableNames = _containers.GetPropertyNamesByValue(containerName);
			// The result is deferred, not a list. It is evaluated against the stored nodes each
			// time a caller enumerates it.
			return _links.GetAllLinksWithModifiers()
				.Where(linkModifier => variableNames.Any(variableName => string.Equals(linkModifier.linkPoint.ContainerName, variableName, StringComparison.InvariantCulture)))
				.Select(linkModifier => linkModifier.modifier);
		}

		public IEnumerable<Modifier> GetDefaultValueModifierByLinkPoint(LinkPoint linkPoint)
		{
			// Unlike the other modifier queries, this one is materialised with ToList, so the
			// filter runs once here.
			return _links
				.GetContainerLinksWithModifiers(linkPoint)
				.Where(match => match.IsDefaultValue()).ToList();
		}

		public IEnumerable<string> GetVariableNamesByContainerName(string containerName)
		{
			return _containers.GetPropertyNamesByValue(containerName);
		}

		public IEnumerable<Modifier> GetModifiersByContainerNameAndNodeIndex(string containerName, int nodeIndex)
		{
			var variableNames = _containers.GetPropertyNamesByValue(containerName);
			// A link counts only when both its container name matches a variable name, using
			// invariant culture, and its NodeIndex equals the given index.
			return _links.GetAllLinksWithModifiers()
				.Where(linkModifier => variableNames.Any(variableName => string.Equals(linkModifier.linkPoint.ContainerName, variableName, StringComparison.InvariantCulture)) && linkModifier.linkPoint.NodeIndex == nodeIndex)
				.Select(linkModifier => linkModifier.modifier);
		}

		public IEnumerable<Modifier> GetModifiersByContainerNameAndNodeValue(string containerName, string nodeValue)
		{
			var variableNames = _containers.GetPropertyNamesByValue(containerName);
			// Node values are compared with Value's own Equals, not with the invariant-culture
			// string comparison used for the names.
			return _links.GetAllLinksWithModifiers()
				.Where(linkModifier => variableNames.Any(variableName => string.Equals(linkModifier.linkPoint.ContainerName, variableName, StringComparison.InvariantCulture)) && linkModifier.linkPoint.Value.Equals(nodeValue))
				.Select(linkModifier => linkModifier.modifier);
		}
	}
}
