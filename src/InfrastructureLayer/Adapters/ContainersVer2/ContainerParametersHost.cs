/*
 * Serves as the host object through which the container-parameters module reaches the rest of the
 * application: message display, device descriptions, descriptor and link file paths, variable
 * selection and linking, Modbus start-register calculation, and the storing and analysis of
 * container change models. Most members hand their arguments to an injected or constructor-built
 * service. The constructor creates one change-model repository and one device-description
 * repository. The save service, the change analyzer, LoadStoreModels and the rolling-back commands
 * all share that one change-model repository, so models written by one are visible to the others.
 */
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ContainerStore;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// The export contract is IModuleHost, not IParametersContainerModuleHost, so a composition
    /// import must request IModuleHost to receive this host.
    /// </summary>
    [Export(typeof(IModuleHost))]
    public sealed class ContainerParametersHost : IParametersContainerModuleHost
    {
        private readonly IShowingMessage _messenger;
        private readonly DeviceDescription _deviceDescription;
        /// <summary>
        /// Built once in the constructor from variableManager.GetVariables(null) and used only by
        /// GetLinkedVariableByParameterId.
        /// </summary>
        private readonly LinkedVariablesRepository _linkedVariables;
        private readonly IVariableReferenceFromContainerService _referenceFromContainerService;
        private readonly ISelectVariableFromContainersService _selectVariableFromContainersService;
        private readonly IContainerParameterUpdater _parameterUpdater;
        /// <summary>
        /// One instance shared by the save service, the analyzer, LoadStoreModels and the commands
        /// created in CreateStoreModels.
        /// </summary>
        private readonly IContainerChangeModelRepository _containerChangeModelsRepository;
        private readonly SaveContainerStoreModelsService _saveContainerStoreModels;
        private readonly CalculateStartModbusRegisterService _calculateModbusRegister;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IAnalyzeContainerChangesService _analyzeContainerChangesService;

        public ContainerParametersHost(IShowingMessage messenger,
            DeviceDescription description, IVariableManager variableManager,
            IVariableReferenceFromContainerService referenceFromContainerService,
            ISelectVariableFromContainersService selectVariableFromContainersService,
            IContainerParameterUpdater parameterUpdater, IProjectSettingsModelRepository projectSettingsModelRepo,
            ILinkerDescriptionItemRepository linkerDescriptionItemRepo,
            IContainerTemplateRepository containerTemplateRepository)
        {
            _messenger = messenger;
            // Created before the services below because both the save service and the analyzer
            // take it as a dependency.
            _containerChangeModelsRepository = new ContainerChangeModelRepository(projectSettingsModelRepo);

            _referenceFromContainerService = referenceFromContainerService;
            _selectVariableFromContainersService = selectVariableFromContainersService;
            _deviceDescription = description;
            _parameterUpdater = parameterUpdater;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _linkedVariables = new LinkedVariablesRepository(variableManager.GetVariables(null));
            // The same device-description repository goes to both the save service and the
            // analyzer, so both resolve modules against the same description and project settings.
            var modules = new DeviceDescriptionRepository(description, _projectSettingsModelRepo);
            _saveContainerStoreModels = new SaveContainerStoreModelsService(_containerChangeModelsRepository,
                linkerDescriptionItemRepo, containerTemplateRepository, new FindNodeIndexService(),
                new FindNodeValueService(), modules);
            _calculateModbusRegister = new CalculateStartModbusRegisterService();
            _analyzeContainerChangesService = new AnalyzeContainerChangesService(
                _containerChangeModelsRepository, containerTemplateRepository, modules,
                new FindDescriptorSectionService());
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image,
            IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null)
        {
            return _messenger.ShowMessage(text, buttons, image, owner, hyperLinkProcessor);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            _messenger.ShowNotification(title, message, image);
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            _messenger.ShowErrorMessageWithDetails(exception, owner);
        }

        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates. Each name is then checked for
        /// a ".template" sibling on disk. For example, "X" yields "X.template" if that file exists,
        /// otherwise plain "X". A relative name is checked against the process's current directory.
        /// </summary>
        public IEnumerable<string> GetSupportedContainerDescriptorFileNames(Guid deviceInstanceId)
        {
            var uCatalogDictionaryLoader = new GetContainerDescriptorFileNamesService(_projectSettingsModelRepo);
            foreach (var containerDescriptorFileName in uCatalogDictionaryLoader.GetByDeviceInstanceUniqueId(
                deviceInstanceId, _deviceDescription))
            {
                var file = containerDescriptorFileName + ".template";
                yield return File.Exists(file) ? file : containerDescriptorFileName;
            }
        }

        /// <summary>
        /// Not implemented by this host, so any call throws NotSupportedException.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not implemented by this host, so any call throws NotSupportedException.
        /// </summary>
        public uint GetFreeSlotNumber()
        {
            throw new NotSupportedException();
        }

        public string GetLinkFileName()
        {
            // The cast requires the device family to be a ContainersVer2System. Any other family
            // raises InvalidCastException here.
            var system = (ContainersVer2System)_deviceDescription.DeviceFamily;
            var filePath = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, system.LinkFileName);
            var templateFilePath = filePath + ".template";
            // Same template preference as descriptor names. The ".template" variant in the device
            // bin folder wins when present.
            return File.Exists(templateFilePath) ? templateFilePath : filePath;
        }

        public void SaveContainerStoreModels(IEnumerable<IModelInfo> storeModels, Guid deviceInstanceUId)
        {
            // OfType drops every model that is not an IContainerModel, so such models are skipped
            // without error.
            _saveContainerStoreModels.Save(storeModels.OfType<IContainerModel>(), deviceInstanceUId);
        }

        public IEnumerable<IModelInfo> LoadStoreModels(Guid deviceInstanceUId)
        {
            // The stored models are returned as IModelInfo. Cast is lazy, so the repository result
            // is only walked when the caller enumerates.
            return _containerChangeModelsRepository.LoadAllByDeviceInstanceId(deviceInstanceUId).Cast<IModelInfo>();
        }

        public IVariableDescriptor SelectVariableForOutputParameter(string parameterType, string typeSize,
            IVariableDescriptor currentVariable)
        {
            // A current variable is required because its UniqueId keeps it selectable in the
            // filter below.
            if (currentVariable == null)
            {
                throw new ArgumentNullException(nameof(currentVariable));
            }

            var requestedVariableType = ParameterTypeConverter.ConvertToVariableType(parameterType, typeSize);
            // The filter passes the current variable unconditionally, or any other variable that
            // meets three conditions: it is castable to the requested type, it is not a retain
            // standard variable, and it has no external references.
            var varsToShowSpec =
                new OrSpecification<BaseVariableInfo>(new VariableUniqueIdSpecification(currentVariable.UniqueId),
                    new AndSpecification<BaseVariableInfo>(
                        new ToVariableTypeCastSpecification(requestedVariableType),
                        NotRetainStandardVariableSpecification.Instance,
                        new NotSpecification<BaseVariableInfo>(new VariableWithAnyExternalReferences())));

            // The dialog's preferred type is widened by GetPreferedType. For example, a Word
            // parameter offers DWord as the preferred type, while the filter still uses Word
            // castability.
            return _selectVariableFromContainersService.SelectVariableFromSimpleContainer(
                GetPreferedType(requestedVariableType), currentVariable, varsToShowSpec);
        }

        /// <summary>
        /// Same arguments and the same filter as SelectVariableForOutputParameter. The input and
        /// output paths currently differ only by name.
        /// </summary>
        public IVariableDescriptor SelectVariableForInputParameter(string parameterType, string typeSize,
            IVariableDescriptor currentVariable)
        {
            if (currentVariable == null)
            {
                throw new ArgumentNullException(nameof(currentVariable));
            }

            var requestedVariableType = ParameterTypeConverter.ConvertToVariableType(parameterType, typeSize);
            var varsToShowSpec =
                new OrSpecification<BaseVariableInfo>(new VariableUniqueIdSpecification(currentVariable.UniqueId),
                    new AndSpecification<BaseVariableInfo>(
                        new ToVariableTypeCastSpecification(requestedVariableType),
                        NotRetainStandardVariableSpecification.Instance,
                        new NotSpecification<BaseVariableInfo>(new VariableWithAnyExternalReferences())));

            return _selectVariableFromContainersService.SelectVariableFromSimpleContainer(
                GetPreferedType(requestedVariableType), currentVariable, varsToShowSpec);
        }

        public void AddReadingReferenceToVariable(Guid variableDescriptorUniqueId, string containerName,
            string pathFromCatalogNames,
            int parameterUniqueId, string parameterDisplayName, string minimumValue, string maximumValue,
            string parameterType, int parameterTypeSize, Guid deviceInstanceUId)
        {
            // A reading reference carries the parameter's minimum and maximum through
            // WithValidRange. The parameter type and size are combined by ParameterType.SizeOf.
            _referenceFromContainerService.AddReadingReferenceToVariable(variableDescriptorUniqueId,
                ParameterThatLinkedWithVariable.WithValidRange(
                    new ParameterPath(parameterDisplayName, containerName, pathFromCatalogNames),
                    parameterUniqueId,
                    minimumValue, maximumValue),
                ParameterType.SizeOf(parameterType, parameterTypeSize), deviceInstanceUId);
        }

        public void AddWritingReferenceToVariable(Guid variableDescriptorUniqueId, string containerName,
            string pathFromCatalogNames,
            int parameterUniqueId, string parameterDisplayName, string parameterType, int parameterTypeSize,
            Guid deviceInstanceUId)
        {
            // A writing reference is built without a value range, unlike the reading reference
            // above.
            _referenceFromContainerService.AddWritingReferenceToVariable(variableDescriptorUniqueId,
                new ParameterThatLinkedWithVariable(
                    new ParameterPath(parameterDisplayName, containerName, pathFromCatalogNames),
                    parameterUniqueId),
                ParameterType.SizeOf(parameterType, parameterTypeSize),
                deviceInstanceUId);
        }

        public void RemoveVariableReference(Guid variableDescriptorUniqueId, int parameterUniqueId)
        {
            _referenceFromContainerService.RemoveVariableReference(variableDescriptorUniqueId, parameterUniqueId);
        }

        public void ChangeLinkedParameterName(string parameterName, Guid variableDescriptorUniqueId,
            int parameterUniqueId)
        {
            _referenceFromContainerService.ChangeParameterName(parameterName, variableDescriptorUniqueId,
                parameterUniqueId);
        }

        public IVariableDescriptor GetLinkedVariableByParameterId(Guid deviceInstanceUId, int parameterId)
        {
            // The device instance and parameter id are paired into one key, so equal parameter ids
            // on different device instances resolve separately.
            return _linkedVariables.GetByDeviceInstanceParameter(
                new DeviceInstanceParameter(deviceInstanceUId, parameterId));
        }

        public int CalculateStartModbusRegister(AutoParamData autoParamData, Guid deviceInstanceUId)
        {
            var deviceInstance = _projectSettingsModelRepo.GetDeviceInstancelById(deviceInstanceUId);
            // The instance number comes from the device instance record. The start register and
            // the expansion offset from autoParamData are then applied to it by the calculation
            // service.
            var instanceNumber = new DefineContainerInstanceNumberService().DefineByDeviceInstance(deviceInstance);
            return _calculateModbusRegister.CalculateByInstanceNumber(instanceNumber,
                new AutoParamSettings(autoParamData.StartModbusRegister, autoParamData.ExpOffset));
        }

        public DeviceDescription GetDeviceDescription(Guid deviceInstanceUId)
        {
            var device = _projectSettingsModelRepo.GetDeviceInstancelById(deviceInstanceUId);
            DeviceDescription deviceDescription;
            // The main device uses the host's own description, and an extension device uses the
            // description it carries. Any other model type throws NotSupportedException. A null
            // lookup result also reaches the default case, because type patterns never match null.
            switch (device)
            {
                case DeviceModel _:
                    deviceDescription = _deviceDescription;
                    break;
                case DeviceExtensionModel deviceExtensionModel:
                    deviceDescription = deviceExtensionModel.DeviceDescription;
                    break;
                default:
                    throw new NotSupportedException();
            }

            return deviceDescription;
        }

        public IEnumerable<IModelInfo> CreateStoreModels(IEnumerable<DescriptionNodeValueData> differences,
            string containerName,
            IEnumerable<string> originallyModifiedContainerNames, Guid deviceInstanceUId)
        {
            IWhenNoContainerChangesCommand whenNoContainerChanges;
            // The command is chosen by whether this container was among the ones modified
            // originally. The match is an exact, case-sensitive string comparison. Either command
            // operates on the shared change-model repository.
            if (originallyModifiedContainerNames.Contains(containerName))
            {
                whenNoContainerChanges = new AddRollingBackContainerModelCommand(_containerChangeModelsRepository);
            }
            else
            {
                whenNoContainerChanges = new RemoveRollingBackContainerModelCommand(_containerChangeModelsRepository);
            }

            // Each difference is mapped lazily to a DescriptionNodeValue with its parameter id,
            // property name and value. The analyzer then turns these into store models for the
            // given container and device instance.
            return _analyzeContainerChangesService.AnalyzeByContainerDifferences(
                differences.Select(item => new DescriptionNodeValue(item.ParameterId, item.PropertyName, item.Value)),
                containerName, whenNoContainerChanges, deviceInstanceUId);
        }

        /// <summary>
        /// Byte, Word and DWord all collapse to DWord, while Bool and Float pass through unchanged.
        /// Any other type throws NotSupportedException, which also ends both variable-selection
        /// methods.
        /// </summary>
        private static VariableType GetPreferedType(VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.Byte:
                case VariableType.Word:
                case VariableType.DWord:
                    return VariableType.DWord;
                case VariableType.Bool:
                case VariableType.Float:
                    return variableType;
                default:
                    throw new NotSupportedException();
            }
        }

        public ValidationResult Update(object value, int parameterId, Guid deviceInstanceUId)
        {
            // Validation and the change itself are both done by the injected updater. Its
            // ValidationResult is returned unchanged to the module.
            return _parameterUpdater.Update(value, parameterId, deviceInstanceUId);
        }
    }
}
