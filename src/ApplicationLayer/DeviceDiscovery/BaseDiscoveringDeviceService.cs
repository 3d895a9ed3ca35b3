/*
 * Defines the shared base for device-discovery services. Subclasses supply synchronous and
 * cancellable asynchronous discovery, and pick a switching service for a device and its
 * description. The base adds one serial-port helper for those subclasses.
 */
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    internal abstract class BaseDiscoveringDeviceService : IDiscoveringDeviceService
    {
        public abstract bool DiscoverDevice(Device device);

        public abstract Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

        public abstract BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device,
            DeviceDescription deviceDescription);

        /// <summary>
        /// Applies one value to both the read and the write timeout, so a stalled transfer in
        /// either direction waits the same time. SerialPort treats the value as milliseconds.
        /// </summary>
        protected static void SetTimeout(SerialPort serialPort, int timeout)
        {
            serialPort.ReadTimeout = timeout;
            serialPort.WriteTimeout = timeout;
        }
    }
}
