using Owen.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Project;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Сервис на получение устройства.
    /// </summary>
    public sealed class DeployMainDeviceTargetService : IDeployMainDeviceTargetService
    {
        private readonly IDeviceTargetRepository _deviceTargetRepo;

        public DeployMainDeviceTargetService(IDeviceTargetRepository deviceTargetRepo)
        {
            _deviceTargetRepo = deviceTargetRepo;
        }

        /// <summary>
        /// Разверунть цель для работы с устройством, ссылаясь на идентификатор устройства.
        /// </summary>
        /// <returns> Цель для работы с устройством. </returns>
        public IDeviceTarget DeployByDevValue(string devValue)
        {
            try
            {
                var target = _deviceTargetRepo.GetByDevValue(devValue) ??
                    throw new ApplicationException(Properties.Resources.DeviceTargetNotFound);

                // Clears earlier deployment before deploying again, so files from a previous
                // device do not remain.
                target.CleanupDeployment();
                target.Deploy();

                // Raised only after a successful deploy; a failed one never announces a target.
                DomainEvents.RaiseWithDeferredCreation(() => new DeviceTargetWasDeployedEvent(target));

                return target;
            }
            catch (Exception ex) when (
                ex is UnauthorizedAccessException or InfrastructureLayer.ContainersVer2.UtilPacketNotFoundException or
                InfrastructureLayer.ContainersVer2.UtilPacketNotExtractedException)
            {
                //Заворачиваем в стандартную ошибку, чтобы не перерзрабатывать контракт.
                throw new ApplicationException(ex.Message, ex);
            }
        }
    }
}
