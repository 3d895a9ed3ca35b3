using Owen.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    /// <summary>
    /// An adapter for <see cref="IProjectSettingsModelRepository"/> to get access 
    /// to remote slave devices.
    /// </summary>
    internal sealed class RemoteSlaveDeviceModelRepository : IRemoteSlaveDeviceModelRepository
    {
        /// <summary>
        /// Slave devices are not stored separately; they are the RemoteSlaveDeviceModel entries
        /// among the project settings models.
        /// </summary>
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public RemoteSlaveDeviceModelRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
        }

        /// <summary>
        /// Retrieves remote slave device by its unique identifier.
        /// </summary>
        /// <param name="deviceUniqueId">Unique device identifier.</param>
        /// <returns>The <see cref="RemoteSlaveDeviceModel"/> instance.</returns>
        public RemoteSlaveDeviceModel GetByUniqueId(Guid deviceUniqueId) =>
            _projectSettingsModelRepo.GetAll().OfType<RemoteSlaveDeviceModel>()
                .FirstOrDefault(item => Equals(item.UniqueId, deviceUniqueId));


        /// <summary>
        /// Adds new remote slave device.
        /// </summary>
        /// <param name="model">New remote slave device.</param>
        public void Add(RemoteSlaveDeviceModel model)
        {
            // Adding a model that is already in the settings throws, so the same device is never
            // stored twice.
            if (_projectSettingsModelRepo.Contains(model))
            {
            #pragma warning disable HAA0502
                throw new InvalidOperationException();
            #pragma warning restore HAA0502
            }

            _projectSettingsModelRepo.Add(model);
        }

        /// <summary>
        /// Removes remote slave device by its unique identifier.
        /// </summary>
        /// <param name="deviceUniqueId">Unique device identifier.</param>
        public void RemoveByDeviceUId(Guid deviceUniqueId)
        {
            // Only the first device with this id is removed, and an unknown id is silently
            // ignored.
            var slaveDevice = _projectSettingsModelRepo.GetAll().OfType<RemoteSlaveDeviceModel>()
                .FirstOrDefault(item => Equals(item.UniqueId, deviceUniqueId));

            if (slaveDevice != null)
            {
                _projectSettingsModelRepo.Remove(slaveDevice);
            }
        }

        /// <summary>
        /// Retrieves all remote slave devices.
        /// </summary>
        /// <returns>Retrieves all remote slave devices.</returns>
        public IEnumerable<RemoteSlaveDeviceModel> GetAll()
        {
            return _projectSettingsModelRepo.GetAll().OfType<RemoteSlaveDeviceModel>();
        }

        /// <summary>
        /// Retrieves remote slave devices by its name of device interface.
        /// </summary>
        /// <returns>Remote slave devices with the given interface name.</returns>
        public IEnumerable<RemoteSlaveDeviceModel> GetByInterfaceName(string interfaceName)
        {
            // Names are compared with the invariant culture and are case-sensitive, so names that
            // differ only in letter case do not match.
            return _projectSettingsModelRepo.GetAll().OfType<RemoteSlaveDeviceModel>()
                .Where(item => string.Equals(item.InterfaceName, interfaceName, StringComparison.InvariantCulture));
        }
    }
}
