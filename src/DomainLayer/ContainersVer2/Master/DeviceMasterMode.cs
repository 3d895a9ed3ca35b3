/*
 * Value object describing a device's Modbus master setup: its slave devices, its device interfaces
 * and a slave limit. The limit must be from 0 to 32 and defaults to 32. Both sequences are copied
 * into lists at construction, so later changes to the caller's collections do not reach this
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class DeviceMasterMode : ValueObject<DeviceMasterMode>
    {
        private readonly List<DeviceInterface> _deviceInterfaces;
        private readonly List<SlaveDevice> _slaveDevices;

        public int MaxSlaveDeviceCount { get; }

        public DeviceMasterMode(
            IEnumerable<SlaveDevice> slaveDevices,
            IEnumerable<DeviceInterface> deviceInterfaces,
            int maxSlaveDeviceCount = 32)
        {
            // Only the limit is range-checked. The number of slave devices passed in is not
            // compared with it here.
            if (maxSlaveDeviceCount < 0 || maxSlaveDeviceCount > 32)
            {
                throw new ArgumentOutOfRangeException(nameof(maxSlaveDeviceCount));
            }

            MaxSlaveDeviceCount = maxSlaveDeviceCount;
            _deviceInterfaces = deviceInterfaces.ToList();
            _slaveDevices = slaveDevices.ToList();
        }

        /// <summary>
        /// The limit comes first, then every slave device, then every interface, each in list
        /// order. Equality therefore depends on both the contents and the order of the two lists.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return MaxSlaveDeviceCount;
            foreach (var slaveDevice in _slaveDevices)
            {
                yield return slaveDevice;
            }
            foreach (var deviceInterface in _deviceInterfaces)
            {
                yield return deviceInterface;
            }
        }

        internal IEnumerable<DeviceInterface> GetDeviceInterfaces() => _deviceInterfaces;

        internal IEnumerable<SlaveDevice> GetSlaveDevices() => _slaveDevices;
    }
}
