/*
 * Creates a builder facade for a program on a device, and a generator for a device description.
 */
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IComponentsBuilderProvider
{
    IContainersVer2BuilderFacade CreateBuilderFacade(ProgramCode program, Device device);
    Generator CreateGenerator(DeviceDescription deviceDescription);
}
