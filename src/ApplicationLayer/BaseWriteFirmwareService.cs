/*
 * Decides whether a firmware write can be skipped by reading the version now on the device through
 * the injected read service and comparing it with the version about to be written.
 */
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    public abstract class BaseWriteFirmwareService
    {
        private readonly IReadDeviceFirmwareVersionService _readDeviceFirmwareVersionService;

        protected BaseWriteFirmwareService(IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService)
        {
            _readDeviceFirmwareVersionService = readDeviceFirmwareVersionService;
        }

        /// <summary>
        /// Returns true when the two versions are equal by FirmwareVersion.Equals, meaning the
        /// device already holds this firmware; a failing read is awaited, so its exception reaches
        /// the caller.
        /// </summary>
        public async Task<bool> ShouldNotWriteFirmware(FirmwareVersion firmwareVersion, IDevice device, string deviceName)
        {
            var deviceVersion = await _readDeviceFirmwareVersionService.ReadByDevice(device, deviceName);
            return IsFirmwareEqual(firmwareVersion, deviceVersion);
        }

        private static bool IsFirmwareEqual(FirmwareVersion firmwareVersion, FirmwareVersion deviceVersion)
        {
            return firmwareVersion.Equals(deviceVersion);
        }
    }
}
