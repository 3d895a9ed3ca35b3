/*
 * Applies a new mode parameter value to the dynamic container property that holds a given
 * parameter id. The device instance decides which device description is used and which elements of
 * the active drawing layer are searched. The main device searches all dynamic elements; an
 * extension module searches only the module input and output elements tied to its UID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Elements.DynamicElements;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings
{
    public class UpdateModeParameterValueService : IContainerParameterUpdater
    {
        private readonly DrawingDocument _projectDocument;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

        public UpdateModeParameterValueService(DrawingDocument projectDocument, IProjectSettingsModelRepository projectSettingsModelRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            // The document and device description repository are required; a null for either
            // throws here rather than later in Update.
            _projectDocument = projectDocument ?? throw new ArgumentNullException(nameof(projectDocument));
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
        }

        public ValidationResult Update(object newValue, int parameterId, Guid deviceInstanceUId)
        {
            // Any other kind of device instance, including none found, ends in
            // NotSupportedException.
            var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId);
            (DeviceDescription deviceDescription, IEnumerable<IDynamicElement> modelElements) =
                deviceInstance switch
                {
                    DeviceModel => (_deviceDescriptionRepository.LoadMainDeviceDescription(),
                                    _projectDocument.ActiveLayer.Nodes.OfType<IDynamicElement>()),
                    DeviceExtensionModel deviceExtensionModel =>
                        (deviceExtensionModel.DeviceDescription,
                        GetDynamicElementsByExtensionModuleInstanceUId(deviceInstanceUId)),
                    _ => throw new NotSupportedException()
                };
            // The first element property that contains the parameter id receives the value. When
            // none does, or the setter returns null, the update counts as
            // ValidationResult.Success.
            return modelElements.Select(item => item.Properties)
                                .OfType<IDynamicContainerProperty>()
                                .FirstOrDefault(item => item.ContainsParameter(parameterId))?
                                .SetModeParameterValue(parameterId, newValue, deviceDescription) ?? ValidationResult.Success;
        }

        /// <summary>
        /// Keeps an element only when it is a module input or output element whose model is the
        /// DeviceExtensionModel with the given UID; other element kinds are dropped.
        /// </summary>
        private IEnumerable<IDynamicElement> GetDynamicElementsByExtensionModuleInstanceUId(Guid deviceInstanceUId) =>
            _projectDocument.ActiveLayer.Nodes.OfType<IDynamicElement>()
            .Where(item =>
            {
                if (item is ModuleInputElement deviceModuleElement
                    && deviceModuleElement.DeviceModuleModel is DeviceExtensionModel deviceExtensionModel
                    && deviceExtensionModel.UniqueId == deviceInstanceUId)
                {
                    return true;
                }
                // An input element whose extension UID differs falls through to this check, which
                // only output elements pass.
                if (item is ModuleOutputElement moduleOutputBaseElement
                    && moduleOutputBaseElement.DeviceModuleModel is DeviceExtensionModel moduleOutputElementModel)
                {
                    return moduleOutputElementModel.UniqueId == deviceInstanceUId;
                }
                return false;
            });
    }

}
