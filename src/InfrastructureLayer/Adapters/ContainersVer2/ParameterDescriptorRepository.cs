/*
 * Collects parameter descriptors in two lists: ordinary ones, which may share a property node, and
 * ones with unique properties, which never do. Adding the same descriptor instance twice to either
 * list throws InvalidOperationException. An ordinary descriptor whose read, write, operative,
 * complex-type flags, type and size match an earlier ordinary one takes over that earlier property
 * node. Every newly kept property node must have opening attributes unlike every stored
 * descriptor's.
 */
using ProgramRelayFBD.Annotations;
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    [UsedImplicitly]
    public sealed class ParameterDescriptorRepository: IParameterDescriptorRepository
	{
		private readonly List<ParameterDescriptor> _parameters;
		private readonly List<ParameterDescriptor> _parametersWithUniqueProperties;

		public ParameterDescriptorRepository()
		{
			_parameters = new List<ParameterDescriptor>();
			_parametersWithUniqueProperties = new List<ParameterDescriptor>();
		}
		public void AddParameterDescriptor(ParameterDescriptor parameterDescriptor)
		{
			EnforceUniqueParameterInvariant(parameterDescriptor);

			// Only the ordinary list is searched, so a unique-property descriptor is never reused
			// as a shared node.
			DescriptionItem? foundParameter = FindSamePropertyNode(parameterDescriptor.PropertyNode);

			if (foundParameter != null)
			{
				// The descriptor now refers to the same node object as the earlier one, and the
				// opening-attribute check is skipped because that node is already stored.
				parameterDescriptor.PropertyNode = foundParameter;
			}
			else
			{
				ValidateOpeningAttributes(parameterDescriptor.PropertyNode.OpeningAttributes);
			}

			_parameters.Add(parameterDescriptor);
		}
		public void AddParameterDescriptorWithUniqueProperty(ParameterDescriptor parameterDescriptor)
		{
			EnforceUniqueParameterInvariant(parameterDescriptor);
			ValidateOpeningAttributes(parameterDescriptor.PropertyNode.OpeningAttributes);
			_parametersWithUniqueProperties.Add(parameterDescriptor);
		}

		/// <summary>
		/// Ordinary descriptors come first, followed by those with unique properties.
		/// </summary>
		public IEnumerable<ParameterDescriptor> LoadAll() => _parameters.Concat(_parametersWithUniqueProperties);
		public IEnumerable<ParameterDescriptor> LoadWithNonUniqueProperties() => _parameters;

		private DescriptionItem? FindSamePropertyNode(DescriptionItem propertyNode)
		{
			// A flag counts as set when its property value contains "YES"; a missing value counts
			// as unset. A SIZE that is missing or not an integer is passed as -1.
			return _parameters.Select(item => item.PropertyNode).FindPropertyNode(
				propertyNode.GetPropertyValue("READ")?.Contains("YES") ?? false,
				propertyNode.GetPropertyValue("WRITE")?.Contains("YES") ?? false,
				propertyNode.GetPropertyValue("OPERATIVE")?.Contains("YES") ?? false,
				propertyNode.GetPropertyValue("KOMPLEX_TYPES")?.Contains("YES") ?? false,
				propertyNode.GetPropertyValue("TYPE"),
				int.TryParse(propertyNode.GetPropertyValue("SIZE"), out int result) ? result : -1);
		}
		private void ValidateOpeningAttributes(string openingAttribute)
		{
			// Compares by culture-invariant string equality against both lists, so "ATTR" clashes
			// with "ATTR" but not with "attr".
			if (_parameters.Concat(_parametersWithUniqueProperties).Select(item => item.PropertyNode.OpeningAttributes)
				.Any(item => string.Equals(item, openingAttribute, StringComparison.InvariantCulture)))
			{
				throw new InvalidOperationException();
			}
		}
		private void EnforceUniqueParameterInvariant(ParameterDescriptor parameter)
		{
			if (_parameters.IndexOf(parameter) >= 0 || _parametersWithUniqueProperties.IndexOf(parameter) >= 0)
			{
				throw new InvalidOperationException();
			}
		}
	}
}
