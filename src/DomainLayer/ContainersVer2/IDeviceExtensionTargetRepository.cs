/*
 * Finds the device targets compatible with a description, or a single target by hardware dev.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IDeviceExtensionTargetRepository
{
    IEnumerable<IDeviceTarget> GetCompatibleTargets(DeviceDescription description);
    IDeviceTarget GetByDev(string hardwareDev);
}
