/*
 * Applies a rule for a change of target platform to a device description.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IChangeTargetPlatformRule
{
    void Run(DeviceDescription deviceDescription);
}
