/*
 * Detects a device, either synchronously or through a cancellable async call, and picks the
 * switching service for a device and its description.
 */
using System.Threading;
using System.Threading.Tasks;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.ApplicationLayer;

internal interface IDiscoveringDeviceService {
    bool DiscoverDevice(Device device);
    Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);
    BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription);
}
