/*
 * Modbus discovery over a serial link. It sets read and write timeouts of 1500 on the given
 * master's transport and probes the device at its own AddressDevice using the base helpers.
 */
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    internal sealed class DiscoverModbusSerialPortDeviceService : BaseDiscoverModbusDeviceService
    {
        private readonly ModbusMaster _modbusMaster;

        public DiscoverModbusSerialPortDeviceService(ModbusMaster modbusMaster)
        {
            _modbusMaster = modbusMaster;
        }

        public override bool DiscoverDevice(Device device)
        {
            SetTimeout();
            // The cast keeps only the low byte of AddressDevice, so for example 257 becomes 1.
            return DiscoverDevice(device, (byte)device.AddressDevice, _modbusMaster);
        }

        public override async Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            SetTimeout();
            return await DiscoverDeviceAsync(device, (byte)device.AddressDevice, _modbusMaster, cancellationToken);
        }

        private void SetTimeout()
        {
            // The timeouts are reapplied on each call, so every probe starts from these values
            // even if the transport was changed in between.
            _modbusMaster.Transport.ReadTimeout = 1500;
            _modbusMaster.Transport.WriteTimeout = 1500;
        }
    }
}
