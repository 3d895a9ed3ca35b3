/*
 * Domain event that carries the device target which was deployed, for handlers subscribed to
 * domain events.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Project;

public sealed class DeviceTargetWasDeployedEvent : DomainEvent
{
    public IDeviceTarget Target { get; }

    public DeviceTargetWasDeployedEvent(IDeviceTarget target)
    {
        Target = target;
    }
}
