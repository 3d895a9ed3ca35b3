/*
 * Adds an extension module's input and output pins to a drawing document. The device family held
 * by the base class picks the wiring. A ContainersVer2System family gets a host and a pin-type
 * service built from container templates, linker entries and the main device's description. Any
 * other family gets the plain module host and the plain pin-type service. Both paths then hand
 * that pair to AddInputsOutputsToDocumentService, together with a DynamicInOutProxy that lives
 * only for that call.
 */
using System;
using Nevron.Diagram;
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.AntiCorruptionLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.Factories
{
    internal sealed class DeviceModulesInOutFactory : InputOutputBaseDeviceFactory
    {
        private readonly IDeviceModuleModelInfo _deviceModuleModelInfo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        /// <summary>
        /// Description of the main device, used only on the ContainersVer2 path to build the device
        /// description repository; the module's own description goes to the base constructor.
        /// </summary>
        private readonly DeviceDescription _mainDeviceDescription;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        /// <summary>
        /// None of the arguments is checked for null here.
        /// </summary>
        public DeviceModulesInOutFactory(
            DeviceDescription moduleDescription, IDeviceModuleModelInfo deviceModuleInfo, 
            IContainerTemplateRepository containerTemplateRepository, 
            IDescriptionItemRepository descriptionItemRepository, DeviceDescription mainDeviceDescription,
            IProjectSettingsModelRepository projectSettingsModelRepository)
            : base(moduleDescription)
        {
            _deviceModuleModelInfo = deviceModuleInfo;
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _mainDeviceDescription = mainDeviceDescription;
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        protected override void AddInputsOutputsToDocument(NDrawingDocument document)
        {
            // The document must have at least one view before pins are added; otherwise
            // InvalidOperationException is thrown with a resource message.
            if (document.Views.Length < 1)
            {
                throw new InvalidOperationException(Resources.String674);
            }
            
            IModuleHost host;
            IDetermineInputOutputPinTypeService determineInputOutputPinTypeService;

            if (_description.DeviceFamily is ContainersVer2System containersVer2System)
            {
                // This one repository instance is given to both the pin-type service and the host,
                // so both read the same main-device data.
                var deviceDescriptionRepo = new DeviceDescriptionRepository(_mainDeviceDescription, _projectSettingsModelRepository);

                var linkDescriptionItemRepository = new LinkerDescriptionItemRepository(_descriptionItemRepository, containersVer2System);
                // Link description items are loaded afresh on every call; the factory does not
                // keep them.
                var linkerEntriesRepository =
                    new LinkerEntriesRepository(linkDescriptionItemRepository.LoadLinkDescriptionItems());

                determineInputOutputPinTypeService = new ApplicationLayer.ContainersVer2.DetermineInputOutputPinTypeService(
                    _containerTemplateRepository, linkerEntriesRepository, 
                    new FindDescriptorSectionService(), new FindNodeIndexService(), new FindNodeValueService(),
                    deviceDescriptionRepo);

                host = new ExtensionModuleInputOutputParameterHost(
                    _description, _containerTemplateRepository, deviceDescriptionRepo);
            }
            else
            {
                host = new InputOutputModuleHost(_description);
                determineInputOutputPinTypeService = new ApplicationLayer.Services.DetermineInputOutputPinTypeService();
            }

            // The proxy is disposed as soon as AddByExtensionModuleDescription returns, so nothing
            // from it outlives this method.
            using (var dynamicInOutProxy = new DynamicInOutProxy())
            {
                var addInputsOutputsToDocumentService = new AddInputsOutputsToDocumentService(dynamicInOutProxy, determineInputOutputPinTypeService, host);
                addInputsOutputsToDocumentService.AddByExtensionModuleDescription(_description, document, _deviceModuleModelInfo);
            }
        }
    }
}
