/*
 * Loads firmware for a device description, or only its firmware version.
 */
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;

namespace ProgramRelayFBD.DomainLayer;

public interface IFirmwareRepository
{
    Firmware LoadByDeviceDescription(DeviceDescription description);
    FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description);
}
