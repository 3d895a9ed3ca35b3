/*
 * Returns device descriptions and device families, for the main device or for all devices, and
 * looks up a description by its dev string.
 */
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IDeviceDescriptionRepository
{
    DeviceDescription LoadMainDeviceDescription();
    IEnumerable<DeviceDescription> LoadAllDevicesDescription();
    ContainersVer2System LoadMainDeviceFamily();
    IEnumerable<ContainersVer2System> LoadAllDevicesFamilies();
    DeviceDescription LoadDeviceDescriptionByDev(string dev);

}
