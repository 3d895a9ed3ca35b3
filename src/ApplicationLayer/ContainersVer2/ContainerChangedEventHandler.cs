/*
 * Checks the new parameter values of changed containers against minimum and maximum limits. The
 * limits come from three places: the parameter's descriptor section, linker entry modifiers found
 * by node index, and linker entry modifiers found by node value. Events are grouped by container
 * name, and the groups are checked concurrently. Within a group, out-of-range parameter names are
 * collected and raised together in one exception. A parameter id with no descriptor section fails
 * the group at once. Handle turns the aggregated failure into a localized message for the open
 * project and then rethrows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class ContainerChangedEventHandler : IDomainEventAsyncHandler<ContainerChangedEvent>
    {
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepo;
        private readonly ILinkerEntriesRepository _linkerEntriesRepository;
        private readonly IFindParameterPropertyService _findParameterPropertyService;
        private readonly ITypeConverterProvider _typeConverterProvider;
        private readonly FindDescriptorSectionService _findDescriptorSectionService;
        private readonly OpenProjectCommand _command;
        /// <summary>
        /// Linker modifiers whose names equal these constants supply the lower and upper limits in
        /// ValidateModifiers.
        /// </summary>
        private const string MinimumValueModifier = "M0x07";
        private const string MaximumValueModifier = "M0x08";

        public ContainerChangedEventHandler(
            IContainerTemplateRepository containerTemplateRepository,
            IDeviceDescriptionRepository deviceDescriptionRepo,
            FindDescriptorSectionService findDescriptorSectionService,
            ILinkerEntriesRepository linkerEntriesRepository,
            IFindParameterPropertyService findParameterPropertyService,
            ITypeConverterProvider typeConverterProvider,
            OpenProjectCommand command
        )
        {
            _containerTemplateRepository = containerTemplateRepository;
            _deviceDescriptionRepo = deviceDescriptionRepo;
            _findDescriptorSectionService = findDescriptorSectionService;
            _linkerEntriesRepository = linkerEntriesRepository;
            _findParameterPropertyService = findParameterPropertyService;
            _typeConverterProvider = typeConverterProvider;
            _command = command;
        }

        public async Task Handle(ContainerChangedEvent ev)
        {
            try
            {
                // Each container name gets its own task, so a failure in one container does not
                // stop the checks of the others.
                await Task.WhenAll(
                    ev.Events
                        .GroupBy(item => item.Changes.ContainerName)
                        .Select(item => HandleParameterChangedEvents(item, ev.DeviceDescription.CodePage))
                ).WithAggregatedExceptions();
            }
            catch (AggregateException e)
            {
                // Every case rethrows, so the loop stops at the first exception-type group. Only
                // that group is reported, and the original AggregateException propagates.
                foreach (var group in e.Flatten().InnerExceptions.GroupBy(item => item.GetType()))
                {
                    switch (group.Key.Name)
                    {
                        case nameof(ContainerDescriptionNotFoundException):
                            // For this type, and for ParameterNotFoundException below, only the
                            // first exception of the group appears in the message.
                            var containerDescriptionException = (ContainerDescriptionNotFoundException)group.First();
                            _command.MessageStreamOut.WriteMessage(
                                string.Format(
                                    Properties.Resources.ContainerDescriptionValidationError,
                                    _command.FileName,
                                    ev.DeviceDescription.Dev,
                                    containerDescriptionException.Message
                                )
                            );
                            throw;
                        case nameof(ParameterNotFoundException):
                            var parameterNotFoundException = (ParameterNotFoundException)group.First();
                            _command.MessageStreamOut.WriteMessage(
                                string.Format(
                                    Properties.Resources.ParameterUniqueIdValidationError,
                                    _command.FileName,
                                    ev.DeviceDescription.Dev,
                                    parameterNotFoundException.ContainerName,
                                    parameterNotFoundException.Message
                                )
                            );
                            throw;
                        case nameof(ParameterDefaultValueOutOfRangeException):
                            // Out-of-range names from every failing container are merged. For
                            // example, groups with names A, B and C give "A, B, C".
                            var invalidParametersNames =
                                group.Select(item => string.Join(", ", ((ParameterDefaultValueOutOfRangeException)item).InvalidParametersNames)).ToList();
                            _command.MessageStreamOut.WriteMessage(
                                string.Format(
                                    Properties.Resources.ParameterDefaultValueOutOfRangeError,
                                    _command.FileName,
                                    ev.DeviceDescription.Dev,
                                    string.Join(", ", invalidParametersNames)
                                )
                            );
                            throw;
                        default:
                            throw;
                    }
                }
            }
        }

        /// <summary>
        /// Events in a group are processed one after another, each loading its container
        /// descriptor. The bounds checks are chained with else-if, so a node value adds its
        /// parameter's display name at most once: the first failing check wins. Names are collected
        /// for the whole group and thrown only after the loop, so one bad value does not hide the
        /// others.
        /// </summary>
        private async Task HandleParameterChangedEvents(
            IEnumerable<ContainerParameterChangedEvent> events,
            int deviceCodePage)
        {
            var invalidParametersNames = new List<string>();
            var findNodeIndexService = new FindNodeIndexService();
            var findNodeValueService = new FindNodeValueService();
            foreach (var ev in events)
            {
                var containerDescriptor =
                    await _containerTemplateRepository.LoadContainerByNameAsync(ev.Changes.ContainerName, _deviceDescriptionRepo);
                var enumStrings = containerDescriptor.GetStringsByCurrentCulture();

                foreach (var nodeValue in ev.Changes.GetValues())
                {
                    var id = nodeValue.ParameterId.ToString();
                    var descriptorSection = _findDescriptorSectionService.FindByParameterId(
                        id,
                        containerDescriptor.GetDescriptorsSections()
                    ) ?? throw new ParameterNotFoundException(id, ev.Changes.ContainerName);

                    var propertySection = _findParameterPropertyService
                        .FindByDescriptorSection(descriptorSection, containerDescriptor);
                    var index = findNodeIndexService.FindByParameterId(id, containerDescriptor);
                    // The node value stored at the parameter's index is used below to find linker
                    // modifiers that refer to the node by value and not by index.
                    var nodeValueBySearchariable = findNodeValueService.FindByNodeIndex(index, containerDescriptor);
                    // The parameter type is built from the property section's type and size plus
                    // the descriptor section's mapping mode. Its ValueType then selects the
                    // converter that parses values and bounds alike.
                    var parameterType = ParameterType.Create(
                        propertySection.GetParameterType(),
                        propertySection.GetParameterTypeSize(),
                        descriptorSection.GetMappingMode()
                    );
                    var valueTypeConverter = CreateTypeConverter(
                        parameterType.ValueType,
                        descriptorSection,
                        parameterType,
                        enumStrings,
                        deviceCodePage
                    );

                    if (!ValidateModifiersInDescriptorSection(descriptorSection, nodeValue.Value, valueTypeConverter))
                        invalidParametersNames.Add(descriptorSection.GetCurrentCultureDisplayName());
                    else if (!ValidateModifiersInLinksSectionByIndex(index, ev.Changes.ContainerName, nodeValue.Value, valueTypeConverter))
                        invalidParametersNames.Add(descriptorSection.GetCurrentCultureDisplayName());
                    else if (!ValidateModifiersInLinksSectionByValue(nodeValueBySearchariable, ev.Changes.ContainerName, nodeValue.Value, valueTypeConverter))
                        invalidParametersNames.Add(descriptorSection.GetCurrentCultureDisplayName());
                }
            }

            if (invalidParametersNames.Any())
            {
                throw new ParameterDefaultValueOutOfRangeException(invalidParametersNames);
            }
        }

        /// <summary>
        /// Both the value and the bounds are parsed with the same converter and compared through
        /// Comparer.Default. The bounds are inclusive, and an empty or missing bound is skipped.
        /// For example, with minimum "10", value "5" compares below it and fails, while value "10"
        /// passes.
        /// </summary>
        private static bool ValidateModifiersInDescriptorSection(DescriptorSection descriptorSection, string parameterValue, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            var minimumValueStr = descriptorSection.GetMinimumValue();
            var maximumValueStr = descriptorSection.GetMaximumValue();
            var parameterValueTypeConverted = valueTypeConverter.ConvertFromString(parameterValue);
            if (!string.IsNullOrEmpty(minimumValueStr))
            {
                var minimumTypeConverted = valueTypeConverter.ConvertFromString(minimumValueStr);
                if (Comparer.Default.Compare(parameterValueTypeConverted, minimumTypeConverted) < 0)
                {
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(maximumValueStr))
            {
                var maximumTypeConverted = valueTypeConverter.ConvertFromString(maximumValueStr);
                if (Comparer.Default.Compare(parameterValueTypeConverted, maximumTypeConverted) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        private bool ValidateModifiersInLinksSectionByIndex(int index, string containerName, string parameterValue,
            TypeConverter valueTypeConverter)
        {
            // These modifiers come from linker entries matched by container name and node index.
            var modifiers = _linkerEntriesRepository.GetModifiersByContainerNameAndNodeIndex(containerName, index);
            return ValidateModifiers(parameterValue, valueTypeConverter, modifiers);
        }

        private bool ValidateModifiersInLinksSectionByValue(string nodeValue, string containerName, string parameterValue,
            TypeConverter valueTypeConverter)
        {
            var modifiers = _linkerEntriesRepository.GetModifiersByContainerNameAndNodeValue(containerName, nodeValue);
            return ValidateModifiers(parameterValue, valueTypeConverter, modifiers);
        }

        /// <summary>
        /// Only the first modifier with each limit name is used, and an absent one leaves that side
        /// unchecked. Equality passes: with an upper limit of "100", value "100" compares as 0 and
        /// is accepted.
        /// </summary>
        private static bool ValidateModifiers(string parameterValue, TypeConverter valueTypeConverter, IEnumerable<Modifier> modifiers)
        {
            var modifiersList = modifiers.ToList();
            var minimumValueModifierIsPursent = modifiersList
                .FirstOrDefault(modifier => modifier.Name.Equals(MinimumValueModifier));
            var maximumValueModifierIsPursent = modifiersList
                .FirstOrDefault(modifier => modifier.Name.Equals(MaximumValueModifier));
            var parameterValueTypeConverted = valueTypeConverter.ConvertFromString(parameterValue);
            if (minimumValueModifierIsPursent != null)
            {
                var minimumTypeConverted = valueTypeConverter.ConvertFromString(minimumValueModifierIsPursent.Value);
                if (Comparer.Default.Compare(parameterValueTypeConverted, minimumTypeConverted) < 0)
                {
                    return false;
                }
            }
            if (maximumValueModifierIsPursent != null)
            {
                var minimumTypeConverted = valueTypeConverter.ConvertFromString(maximumValueModifierIsPursent.Value);
                if (Comparer.Default.Compare(parameterValueTypeConverted, minimumTypeConverted) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The converter is chosen by the provider from the data type. The descriptor section, code
        /// page and the container's culture strings are passed along as well.
        /// </summary>
        private TypeConverter CreateTypeConverter(DataType dataType, DescriptorSection descriptorSection,
            ParameterType parameterType, IEnumerable<string> enumStrings, int codePage)
        {
            return _typeConverterProvider.GetByParameterDataType(dataType,
                descriptorSection,
                parameterType,
                enumStrings, codePage);
        }
    }
}
