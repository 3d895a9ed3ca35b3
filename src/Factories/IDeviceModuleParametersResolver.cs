/*
 * Picks the IDeviceModuleParametersFactory for a module from its model info and the device
 * description.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.LowLevelStructures;

namespace ProgramRelayFBD.Factories
{
    public interface IDeviceModuleParametersResolver
    {
        IDeviceModuleParametersFactory ResolveModuleParamertersFactory(
            IDeviceModuleModelInfo moduleInfo,
            DeviceDescription deviceDescription);
    }
}
