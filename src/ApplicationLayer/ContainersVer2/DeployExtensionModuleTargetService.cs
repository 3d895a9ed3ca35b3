/*
 * Resolves the target for each extension module model by its hardware identifier, copies the
 * target's device description onto the model and deploys the target. Models are processed in
 * sequence. The first model without a loaded target throws InvalidOperationException naming its
 * identifier, and models already processed stay updated.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Сервис на получение устройства расширения.
    /// </summary>
    public sealed class DeployExtensionModuleTargetService : IDeployExtensionModuleTargetService
    {
        private readonly IDeviceExtensionTargetRepository _extensionTargetRepository;

        public DeployExtensionModuleTargetService(IDeviceExtensionTargetRepository extensionTargetRepository)
        {
            _extensionTargetRepository = extensionTargetRepository;
        }

        /// <summary>
        /// Развернуть модуль расширения моделям устройств расширения.
        /// </summary>
        public void DeployByDeviceExtensionModels(IEnumerable<DeviceExtensionModel> extensionModules)
        {
            foreach (var item in extensionModules)
            {
                var target = _extensionTargetRepository.GetByDev(item.HardwareDev) ??
                    throw new InvalidOperationException(string.Format(Properties.Resources.ExtensionModuleTargetNotLoaded, item.HardwareDev));

                // The description is set before Deploy, so the model keeps it even when firmware
                // is missing and that exception is swallowed.
                item.DeviceDescription = target.GetDeviceDescription();

                try
                {
                    target.Deploy();
                }
                catch (FirmwareNotFoundException)
                {
                    //Подавляем ошибку, она описана в доменной модели.
                }
            }
        }
    }
}
