/*
 * Builds the mode parameter description of a container's input or output, for either the main
 * device or an extension module. Both methods yield nothing when the description has no mode
 * parameter id; otherwise they load the container template by name and find the descriptor section
 * for that id, throwing if it is missing. For the main device the value can also come from the
 * linker: the node index and value found for the descriptor form a link point on the container's
 * single linker entry, and a default-value modifier on that link point replaces the descriptor's
 * default. Each method yields at most one description, always with property name "M0x06".
 */
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Linq;
using System.Collections.Generic;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class GetContainerInOutParameterDescriptionsService
    {
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

        public GetContainerInOutParameterDescriptionsService(IContainerTemplateRepository containerTemplateRepository, 
                                                             IFindParameterDescriptorService findParameterDescriptorService,
                                                             IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
            _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(nameof(findParameterDescriptorService));
            _deviceDescriptionRepository = deviceDescriptionRepository;
        }

        /// <summary>
        /// Iterator method, so the lookups and any exceptions happen only when the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<IContainerInputOutputParameterDescription> GetByDeviceInputOutputDescription(InputOutputDescription inputOutputDescription, 
                                                                                                        IFindNodeIndexService findNodeIndexService, 
                                                                                                        IFindNodeValueService findNodeValueService, 
                                                                                                        ILinkerEntriesRepository linkerEntriesRepository)
        {
            // Without a mode parameter id the sequence is empty.
            if (!inputOutputDescription.ModeParamId.HasValue) yield break;

            var containerDescriptor = _containerTemplateRepository.LoadContainerByName(inputOutputDescription.ContainerName, _deviceDescriptionRepository);

            var descriptorSection = FindDescriptorSection(inputOutputDescription.ModeParamId.ToString(), inputOutputDescription, containerDescriptor.GetDescriptorsSections().GetItemWithChildren());

            // The node index and its value identify the link point together.
            int nodeIndex = findNodeIndexService.FindByDescriptor(descriptorSection.DescriptorNode, containerDescriptor);

            string nodeValue = findNodeValueService.FindByNodeIndex(nodeIndex, containerDescriptor);

            // Exactly one linker entry is required: none yields null and throws
            // ContainerHasFewEntriesInLinker, more than one makes SingleOrDefault throw.
            var linkPoint = LinkPoint.AsContainerNodeWithValueAndIndex(linkerEntriesRepository.GetVariableNamesByContainerName(inputOutputDescription.ContainerName).SingleOrDefault() ?? throw new InvalidOperationException(string.Format(Resources.ContainerHasFewEntriesInLinker, inputOutputDescription.ContainerName)), nodeIndex, nodeValue);

            // Materialised once so the count check and SingleOrDefault do not query the repository
            // twice.
            IReadOnlyCollection<Modifier> modifiers = linkerEntriesRepository.GetDefaultValueModifierByLinkPoint(linkPoint).ToList();

            // More than one modifier on the same link point throws; the message names the
            // property, the container and node index, and the container and node value.
            if (modifiers.Count > 1)
            {
                throw new InvalidOperationException(string.Format(Resources.FewModifiersInLinksSection, "M0x06", $"{linkPoint.ContainerName}:{linkPoint.NodeIndex}", linkPoint.ContainerName + ":" + linkPoint.Value));
            }

            // With no modifier this is null and the descriptor's own default value is used.
            string? sourceValue = modifiers.SingleOrDefault()?.Value;

            yield return new ContainerInputOutputParameterDescription(descriptorSection.Name, 
                                                                      inputOutputDescription.ContainerName, 
                                                                      sourceValue ?? descriptorSection.GetDefaultValue(),
                                                                      descriptorSection.GetUniqueId(),
                                                                      descriptorSection.GetMinimumValue(),
                                                                      descriptorSection.GetMaximumValue(),
                                                                      propertyName: "M0x06");
        }

        /// <summary>
        /// Skips the linker lookup, so the value is always the descriptor's default.
        /// </summary>
        public IEnumerable<IContainerInputOutputParameterDescription> GetByExtensionModuleInputOutputDescription(InputOutputDescription inputOutputDescription)
        {
            if (!inputOutputDescription.ModeParamId.HasValue) yield break;

            var containerDescriptor = _containerTemplateRepository.LoadContainerByName(inputOutputDescription.ContainerName, _deviceDescriptionRepository);

            var descriptorSection = FindDescriptorSection(inputOutputDescription.ModeParamId.ToString(), inputOutputDescription, containerDescriptor.GetDescriptorsSections().GetItemWithChildren());

            yield return new ContainerInputOutputParameterDescription(descriptorSection.Name, 
                                                                      inputOutputDescription.ContainerName, 
                                                                      descriptorSection.GetDefaultValue(), 
                                                                      descriptorSection.GetUniqueId(),
                                                                      descriptorSection.GetMinimumValue(), 
                                                                      descriptorSection.GetMaximumValue(),
                                                                      propertyName: "M0x06");
        }

        /// <summary>
        /// Throws with the container name and mode parameter id when no matching descriptor section
        /// is found.
        /// </summary>
        private DescriptorSection FindDescriptorSection(string parameterId, InputOutputDescription inputOutputDescription, IEnumerable<DescriptionItem> containerDescriptorsItems)
        {
            var descriptorSection = _findParameterDescriptorService.FindByParameterId(parameterId, containerDescriptorsItems);

            if (descriptorSection is null)
            {
                throw new InvalidOperationException(string.Format(Resources.ContainerHasNoNodeWithModeParamIdError, inputOutputDescription.ContainerName, inputOutputDescription.ModeParamId));
            }
            return descriptorSection;
        }
    }
}
