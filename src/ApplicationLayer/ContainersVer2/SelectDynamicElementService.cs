/*
 * Builds the property-grid entries for a selected dynamic input/output element on the main device
 * or an extension module. Select resolves the device instance, then its input/output description,
 * then that description's container template. It then walks the quick-setting parameter IDs
 * through GetParameterModels and turns each parameter into a DynamicPropertyData with converters,
 * limits, a group name and a tooltip text. If the repository holds saved changes for the container
 * on that device, they are applied to the template first. That choice also decides which rollback
 * command every yielded entry carries.
 */
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Properties;
using InvalidOperationException = System.InvalidOperationException;
using IParameterModel = Owen.ExternalInterfaces.Interfaces.IParameterModel;
using IDynamicContainerProperty = Owen.ExternalInterfaces.Interfaces.IDynamicContainerProperty;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ISelectableElement = Owen.ExternalInterfaces.Interfaces.ISelectableElement;
using AutoParamSettings = Owen.DeviceContainersVer2.Entities.AutoParamSettings;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Stateless apart from its injected repositories and services, so one instance can serve
    /// repeated Select calls.
    /// </summary>
    public class SelectDynamicElementService
    {
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;
        private readonly IFindParameterPropertyService _findParameterPropertyService;
        private readonly ITypeConverterProvider _typeConverterProvider;
        private readonly IContainerChangeModelRepository _containerChangeModelsRepository;
        private readonly CalculateStartModbusRegisterService _calculateStartModbusRegister;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public SelectDynamicElementService(
            IFindParameterDescriptorService findParameterDescriptorService,
            IContainerTemplateRepository containerTemplateRepository,
            IFindParameterPropertyService findParameterPropertyService,
            ITypeConverterProvider typeConverterProvider,
            IContainerChangeModelRepository containerChangeModelsRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _findParameterDescriptorService = findParameterDescriptorService;
            _containerTemplateRepository = containerTemplateRepository;
            _findParameterPropertyService = findParameterPropertyService;
            _typeConverterProvider = typeConverterProvider;
            _containerChangeModelsRepository = containerChangeModelsRepository;
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            // Created here rather than injected; GetModbusRegister uses it to compute the base
            // register for the device's container instance.
            _calculateStartModbusRegister = new CalculateStartModbusRegisterService();
        }

        /// <summary>
        /// Iterator method: no lookup, and none of the exceptions below, happens until the caller
        /// enumerates the result. The result is one entry per visible quick-setting parameter of
        /// the element's input/output description.
        /// </summary>
        public IEnumerable<DynamicPropertyData> Select(IDynamicContainerProperty dynamicProperties, int mainDeviceCodePage, ISelectableElement selectedElement)
        {
            var deviceInstance = GetDeviceInstanceByElement(selectedElement);
            var inputOutputDescription = GetInputOutputDescriptionByDeviceInstance(deviceInstance, dynamicProperties);
            // The template must exist for the container named by the description; a missing
            // template stops enumeration with InvalidOperationException.
            var containerDescriptor = _containerTemplateRepository.LoadContainerByName(inputOutputDescription.ContainerName, _deviceDescriptionRepository) ?? throw new InvalidOperationException();

            // Saved changes are keyed by both container name and device UniqueId, so identical
            // containers on different modules keep separate values.
            var containerModel = _containerChangeModelsRepository.LoadByContainerName(inputOutputDescription.ContainerName, deviceInstance.UniqueId);
            var modelContainerValues = containerModel?.GetValues().ToList();

            IWhenNoContainerChangesCommand command;

            // Saved values overwrite the template's node values before any converter, limit or
            // default is read from it. Every entry below therefore sees the edited state.
            if (modelContainerValues != null)
            {
                containerDescriptor.UpdateDescriptorNodeValues(modelContainerValues);
                // A single command instance is shared by all yielded entries.
                command = new AddRollingBackContainerModelCommand(_containerChangeModelsRepository);
            }
            else
            {
                command = new RemoveRollingBackContainerModelCommand(_containerChangeModelsRepository);
            }

            // Materialised here, so a malformed ID list throws when the first entry is requested.
            var quickSettingsIds = GetQuickSettingsParameterIds(inputOutputDescription).ToList();

            // Only IDynamicElementProperties can supply parameter models; any other property
            // source is rejected.
            if (dynamicProperties is not IDynamicElementProperties parameterElementDynamicProperties)
            {
                throw new NotSupportedException();
            }
            var parameterModels = GetParameterModels(quickSettingsIds, parameterElementDynamicProperties, inputOutputDescription, containerDescriptor);

            foreach (var (parameterModel, descriptorSection) in parameterModels)
            {
                // Looked up again on each iteration; the template is expected to have at most one
                // node catalog.
                var rootNodeDescriptionCat = containerDescriptor.GetNodeCatalogs().SingleOrDefault();
                // A parameter that cannot be placed under any group aborts the whole enumeration.
                var groupName = FindGroupNameByDescriptorSectionName(descriptorSection.Name, rootNodeDescriptionCat, containerDescriptor.GetDescriptorsSections().GetItemWithChildren()) ?? throw new InvalidOperationException();

                var propertySection = _findParameterPropertyService.FindByDescriptorSection(descriptorSection, containerDescriptor) ?? throw new InvalidOperationException();
                // The property section supplies the raw type and size, and the descriptor section
                // supplies the mapping mode. ParameterType combines these into display and value
                // types and default bounds.
                var parameterType = ParameterType.Create(propertySection.GetParameterType(), propertySection.GetParameterTypeSize(), descriptorSection.GetMappingMode());

                var enumStrings = containerDescriptor.GetStringsByCurrentCulture();

                var displayTypeConverter = CreateTypeConverter(parameterType.DisplayType, descriptorSection, parameterType, enumStrings, mainDeviceCodePage);
                var valueTypeConverter = CreateTypeConverter(parameterType.ValueType, descriptorSection, parameterType, enumStrings, mainDeviceCodePage);

                // Descriptor limits are parsed with the value converter; when they are absent or
                // unparsable, the type's own MinValue/MaxValue are used instead.
                var parameterMinValue = valueTypeConverter.ConvertFromStringOrDefault(descriptorSection.GetMinimumValue(), parameterType.MinValue);
                var parameterMaxValue = valueTypeConverter.ConvertFromStringOrDefault(descriptorSection.GetMaximumValue(), parameterType.MaxValue);

                // Display names come wrapped in double quotes, which are stripped for the grid.
                var name = descriptorSection.GetCurrentCultureDisplayName().Trim('"');
                var description = GetAttributesFormattedText(descriptorSection, displayTypeConverter, parameterMinValue, parameterMaxValue, parameterType, containerDescriptor, deviceInstance);

                // The entry is read-only exactly when the property section is not writable.
                yield return new DynamicPropertyData(parameterModel, name, groupName.Trim('"'), description, !propertySection.CanWrite(), displayTypeConverter, valueTypeConverter, command, containerDescriptor.Name, parameterType, parameterMinValue, parameterMaxValue, deviceInstance.UniqueId, inputOutputDescription);
            }
        }

        /// <summary>
        /// Module input/output elements resolve to the extension module they belong to. Free
        /// dynamic input/output elements resolve to the main device. Any other element type is
        /// rejected.
        /// </summary>
        private IDeviceInstance GetDeviceInstanceByElement(ISelectableElement selectedElement) => selectedElement switch
        {
            ModuleInputElement moduleInputElement => _projectSettingsModelRepository.GetDeviceInstancelById(moduleInputElement.DeviceModuleModel.UniqueId),
            ModuleOutputElement moduleOutputElement => _projectSettingsModelRepository.GetDeviceInstancelById(moduleOutputElement.DeviceModuleModel.UniqueId),
            InputDynamicElement or OutputDynamicElement => _projectSettingsModelRepository.GetMainDeviceInstance(),
            _ => throw new NotSupportedException()
        };

        /// <summary>
        /// Depth-first search under rootNodeCat for a child whose DESCRIPTOR property equals
        /// descriptorValue. The returned name is that of the description whose opening attribute is
        /// the parent node's DESCRIPTOR, so the result is the enclosing group's name. It returns
        /// null when nothing matches.
        /// </summary>
        private string? FindGroupNameByDescriptorSectionName(string descriptorValue, DescriptionItem rootNodeCat, IEnumerable<DescriptionItem> containerDescriptorNodes)
        {
            // Materialised once so that recursive calls reuse the same list instead of
            // re-enumerating the source.
            containerDescriptorNodes = containerDescriptorNodes.ToList();
            var currentNode = rootNodeCat;
            foreach (var descriptionNode in rootNodeCat.Children)
            {
                // Children not tagged NODE are searched first, and a hit deeper down wins over a
                // match on the child itself.
                if (!string.Equals(descriptionNode.Tag, "NODE", StringComparison.InvariantCulture))
                {
                    var nameInChilds = FindGroupNameByDescriptorSectionName(descriptorValue, descriptionNode, containerDescriptorNodes);
                    if (nameInChilds != null)
                    {
                        return nameInChilds;
                    }
                }

                if (string.Equals(descriptionNode.GetPropertyValue("DESCRIPTOR"), descriptorValue, StringComparison.InvariantCulture))
                {
                    // currentNode stays the node this call was given, i.e. the direct parent of
                    // the matching child.
                    var parameterDescription = _findParameterDescriptorService.FindByOpeningAttribute(currentNode.GetPropertyValue("DESCRIPTOR"), containerDescriptorNodes);
                    return parameterDescription!.GetCurrentCultureDisplayName();
                }
            }
            return null;
        }

        /// <summary>
        /// Tooltip text is built from up to three blocks in fixed order: min/max lines, then the
        /// Modbus register line, then the enum value list. Each block is empty when it does not
        /// apply.
        /// </summary>
        private string GetAttributesFormattedText(DescriptorSection descriptorSection, TypeConverter displayTypeConverter, object? parameterMinValue, object? parameterMaxValue,
             ParameterType parameterType, ContainerDescriptor containerDescriptor, IDeviceInstance deviceInstance)
        {
            // Only shown when the parameter type asks for it; each line ends with " \n" so the
            // blocks can be concatenated directly.
            var minMaxValueText = parameterType.DisplayMinMax ? $"{Resources.VariableTable_MinimumValue}: {parameterMinValue} \n{Resources.VariableTable_MaximumValue}: {parameterMaxValue} \n" : string.Empty;
            var modbusRegisterString = GetModbusRegister(descriptorSection, containerDescriptor, deviceInstance);
            var modbusRegisterText = !string.IsNullOrEmpty(modbusRegisterString) ? Resources.ModbusRegister + ": " + modbusRegisterString + " \n" : string.Empty;

            return string.Concat(
                minMaxValueText,
                modbusRegisterText,
                GetValues(displayTypeConverter, parameterMinValue));
        }

        /// <summary>
        /// Absolute register = base register of this container instance + the parameter's own
        /// register. The base is 0 when the template has no AUTOPARAM node. For example, a base of
        /// 1000 and a parsed register of 16 give "1016". A missing or negative parameter register
        /// yields null, and the register line is omitted.
        /// </summary>
        private string? GetModbusRegister(DescriptorSection descriptorSection, ContainerDescriptor containerDescriptor, IDeviceInstance deviceInstance)
        {
            // SingleOrDefault: more than one AUTOPARAM node throws, and none yields null.
            var autoParamNodeDescription = containerDescriptor.GetAllSections().GetNodes("AUTOPARAM").SingleOrDefault();
            var foundAutoParamSettings = AutoParamSettings.FromAutoParamDescriptionItem(autoParamNodeDescription);
            var instanceNumberService = new DefineContainerInstanceNumberService();
            // The instance number depends on which device instance the container belongs to, so
            // modules of the same type get different base registers.
            var defineInstanceNumber = instanceNumberService.DefineByDeviceInstance(deviceInstance);

            // A new AutoParamSettings is built from only the start register and offset of the
            // parsed settings.
            var startRegProgram = autoParamNodeDescription != null ? _calculateStartModbusRegister.CalculateByInstanceNumber(defineInstanceNumber, new AutoParamSettings(foundAutoParamSettings.StartModbusRegister, foundAutoParamSettings.ExpOffset)) : 0;

            // -1 marks "no register" when the descriptor has none.
            int parameterRegister = descriptorSection.GetModbusRegister()?.ParseWithHexRecognitionAsInt() ?? -1;
            if (parameterRegister >= 0)
            {
                return (startRegProgram + parameterRegister).ToString();
            }
            return null;
        }

        private TypeConverter CreateTypeConverter(DataType dataType, DescriptorSection descriptorSection, ParameterType parameterType, IEnumerable<string> enumStrings, int codePage)
            => _typeConverterProvider.GetByParameterDataType(dataType, descriptorSection, parameterType, enumStrings, codePage);

        /// <summary>
        /// Lists a converter's standard values, numbered upward from the parameter minimum. For
        /// example, minimum 2 with values Off and On gives "2 - Off, 3 - On". It returns an empty
        /// string for converters without standard values.
        /// </summary>
        private static string GetValues(TypeConverter displayTypeConverter, object? parameterMinValue)
        {
            var enumValues = displayTypeConverter.GetStandardValues()?.Cast<object>().ToArray() ?? Array.Empty<object>();
            if (!enumValues.Any())
            {
                return string.Empty;
            }

            // Convert.ToInt32 turns a null minimum into 0, so numbering then starts at 0.
            var minimum = Convert.ToInt32(parameterMinValue);
            return Resources.VariableTable_EnumValues + ": \n" + string.Join(", ", enumValues.Select((v, i) => $"{i + minimum} - {v}"));
        }

        /// <summary>
        /// Returns false only when a mode parameter is defined, parameterId is that mode parameter,
        /// and the ID is absent from the quick-settings list. Every other ID is visible.
        /// </summary>
        private static bool IsVisibleParameter(int parameterId, int? modeParamId, IEnumerable<int> quickSettingsParameterIds)
        {
            if (modeParamId.HasValue)
            {

                if (modeParamId.Value.Equals(parameterId))
                {
                    return quickSettingsParameterIds.Contains(parameterId);
                }
            }

            return true;
        }

        /// <summary>
        /// Spaces are removed and both ';' and ',' act as separators, so "1, 2;3" yields 1, 2, 3.
        /// An empty segment, such as one from a trailing separator, makes int.Parse throw. A null
        /// attribute yields an empty sequence.
        /// </summary>
        private static IEnumerable<int> GetQuickSettingsParameterIds(InputOutputDescription inputOutputDescription) => inputOutputDescription.QuickSettingParameterIDs?
            .Replace(" ", string.Empty)
            .Split(';', ',')
            .Select(int.Parse) ?? Enumerable.Empty<int>();

        /// <summary>
        /// The main device's description comes from the repository, while an extension module
        /// carries its own. Inputs and outputs are searched together for the single entry matching
        /// the element's identifier. No match, or more than one, throws.
        /// </summary>
        private InputOutputDescription GetInputOutputDescriptionByDeviceInstance(IDeviceInstance deviceInstance, IDynamicContainerProperty dynamicProperties)
        {
            var deviceDescription = deviceInstance switch
            {
                DeviceModel => _deviceDescriptionRepository.LoadMainDeviceDescription(),
                DeviceExtensionModel deviceExtensionModel => deviceExtensionModel.DeviceDescription,
                _ => throw new NotSupportedException()
            };
            return deviceDescription.InputDescriptions.
            Concat(deviceDescription.OutputDescriptions).OfType<InputOutputDescription>().
            SingleOrDefault(item => item.Equals(dynamicProperties.GetInputOutputIdentificator())) ?? throw new InvalidOperationException();
        }

        /// <summary>
        /// Parameters flagged Invisible in the template are hidden from the user.
        /// </summary>
        private static bool IsParameterHideByDescriptorSection(DescriptorSection descriptorSection)
            => descriptorSection.GetCustomAttributes().Contains(CustomAttributes.Invisible);

        /// <summary>
        /// Yields, in quick-settings order, a parameter model paired with its descriptor section
        /// for each visible ID.
        /// </summary>
        private IEnumerable<(IParameterModel parameterModel, DescriptorSection descriptorSection)> GetParameterModels(IEnumerable<int> quickSettingsParameterIds,
            IDynamicElementProperties properties,
            InputOutputDescription inputOutputDescription, ContainerDescriptor containerDescriptor)
        {
            var quickSettingsParameterIdsList = quickSettingsParameterIds.ToList();
            // Copied to a list once so that each ID lookup below searches the same snapshot.
            var parameterModels = properties.GetParameterModels().ToList();

            foreach (var parameterId in quickSettingsParameterIdsList.Where(item => IsVisibleParameter(item, inputOutputDescription.ModeParamId, quickSettingsParameterIdsList)))
            {
                var descriptorSection = _findParameterDescriptorService.FindByParameterId(parameterId.ToString(), containerDescriptor.GetDescriptorsSections(), null);

                // A quick-setting parameter that the template marks Invisible is treated as a
                // configuration error naming the description, the attribute and the container. It
                // stops enumeration rather than silently skipping the parameter.
                if (IsParameterHideByDescriptorSection(descriptorSection))
                {
                    throw new InvalidOperationException(string.Format(Resources.QuickSettingsParameterHidesByAttribute, inputOutputDescription.Title, "QuickSettingParameterIDs", inputOutputDescription.ContainerName));
                }

                // SingleOrDefault: two existing models with the same ParameterId throw.
                var foundParameter = parameterModels.SingleOrDefault(item => item.ParameterId == parameterId);
                if (foundParameter == null)
                {
                    // With no existing model, a container parameter model is created from the
                    // descriptor's default value and section name.
                    foundParameter = new ContainerParameterModel(parameterId, descriptorSection.GetDefaultValue(), descriptorSection.Name);
                }
                else
                {
                    // An existing model is not kept as is: its value is overwritten with the
                    // descriptor default, which reflects any saved changes applied in Select.
                    foundParameter.ParameterValue = descriptorSection.GetDefaultValue();
                }

                yield return (foundParameter, descriptorSection);
            }
        }
    }
}
