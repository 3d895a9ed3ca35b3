/*
 * Resolves which property section of a container descriptor belongs to a given descriptor section.
 * It finds the NODE entry in the node catalog whose DESCRIPTOR value names that section, then
 * passes the entry's PROPERTY value to the section-finding service. A second method forwards a
 * property-node lookup with fixed flags.
 */
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class FindParameterPropertyService : IFindParameterPropertyService
{
    private readonly IFindPropertySectionService _findPropertySectionService;

    public FindParameterPropertyService(IFindPropertySectionService findPropertySectionService)
    {
        _findPropertySectionService = findPropertySectionService;
    }

    public PropertySection FindByDescriptorSection(DescriptorSection descriptorSection, ContainerDescriptor containerDescriptor)
    {
        if (descriptorSection == null)
        {
            throw new ArgumentNullException(nameof(descriptorSection));
        }

        // The match is culture-invariant and case-sensitive. When several NODE entries name the
        // same descriptor section, the first one wins.
        DescriptionItem nodeItem = containerDescriptor.GetNodeCatalogs().GetItemWithChildren().GetNodes("NODE")
            .FirstOrDefault(item => string.Equals(item.GetPropertyValue("DESCRIPTOR"), descriptorSection.Name, StringComparison.InvariantCulture));

        if (nodeItem == null)
        {
            // A descriptor section that no catalog node refers to yields null rather than an
            // exception, so callers must handle a missing section.
            return null;
        }

        string openingPropertyAttribute = nodeItem.GetPropertyValue("PROPERTY");
        return _findPropertySectionService.FindByOpeningAttribute(openingPropertyAttribute, containerDescriptor.GetPropertiesSections().GetItemWithChildren());
    }

    /// <summary>
    /// The first, third and fourth flags are always passed as true, true and false. Only isInput,
    /// the type name and the type size vary between calls.
    /// </summary>
    public DescriptionItem FindBy(bool isInput, string typeName, int typeSize, IEnumerable<DescriptionItem> propertyNodes) => propertyNodes.FindPropertyNode(true, isInput, true, false, typeName, typeSize);
}
