/*
 * Decides whether a container description node describes a given variable, built either from a
 * variable or from a raw location. The constructor formats the address and collects the property
 * items whose WRITE value fits the storage type. IsSatisfied then requires both that the node's
 * VALUE attribute matches the address and that its PROPERTY value names one of those collected
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class NodeThatDescribeVariableSpecification : ISpecification<DescriptionItem>
    {
        private readonly string _variableAddress;

        private readonly Dictionary<string, DescriptionItem>
            _properties;

        public NodeThatDescribeVariableSpecification(BaseVariable variable, ContainerDescriptor containerDescriptor)
        {
            // X4 gives at least four uppercase hex digits, so address 26 becomes "0x001A";
            // EqualsByAddress ignores case, so a node holding "0x001a" also matches.
            _variableAddress = $"0x{variable.Address:X4}";
            // ToDictionary throws if two matching items share the same OpeningAttributes; the
            // WRITE comparison is ordinal and case-sensitive.
            _properties = containerDescriptor
                .GetPropertiesSections()
                .GetItemWithChildren()
                .Where(item => string.Equals(
                    item.GetPropertyValue("WRITE"), CanWrite(variable.Template.StorageType)))
                .ToDictionary(item => item.OpeningAttributes, item => item);
        }

        public NodeThatDescribeVariableSpecification(VariableLocation location, ContainerDescriptor containerDescriptor)
        {
            _variableAddress = $"0x{location.Offset:X4}";
            _properties = containerDescriptor
                .GetPropertiesSections()
                .GetItemWithChildren()
                .Where(item => string.Equals(
                    item.GetPropertyValue("WRITE"), CanWrite(location.Storage)))
                .ToDictionary(item => item.OpeningAttributes,
                    item => item);
        }

        public bool IsSatisfied(DescriptionItem node)
        {
            return EqualsByAddress(_variableAddress, node) &&
                   ContainsPropertyByName(node.GetPropertyValue("PROPERTY"), _properties);
        }

        /// <summary>
        /// EE storage maps to "YES" and RAM to "NO"; any other storage type makes the constructor
        /// throw NotSupportedException.
        /// </summary>
        private static string CanWrite(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Ram:
                    return "NO";
                case StorageType.Ee:
                    return "YES";
                default: throw new NotSupportedException();
            }
        }

        private static bool EqualsByAddress(string address, DescriptionItem node)
        {
            return string.Equals(node.GetPropertyAttribute("VALUE"), address,
                StringComparison.OrdinalIgnoreCase);
        }

        private static bool ContainsPropertyByName(string propertyName,
            Dictionary<string, DescriptionItem> properties)
        {
            // The null check comes first because Dictionary.ContainsKey throws
            // ArgumentNullException for a null key, which would happen whenever GetPropertyValue
            // returns null.
            return propertyName != null && properties.ContainsKey(propertyName);
        }
    }
}
