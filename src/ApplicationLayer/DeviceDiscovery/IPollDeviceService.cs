/*
 * Starts and stops asynchronous device polling; the start call takes an optional DeviceDescription
 * callback, null by default.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;

public interface IPollDeviceService
{
    Task StartPollingDevices(Action<DeviceDescription> successCallback = null);
    Task StopPollingDevices();
}
