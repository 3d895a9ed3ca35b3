/*
 * Exposes a device instance's unique id, its container modificator and its list of container
 * differences.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IDeviceInstance
{
    Guid UniqueId { get; }
    uint ContainerModificator { get; }
    List<IModelInfo> ContainerDifferences { get; }
}
