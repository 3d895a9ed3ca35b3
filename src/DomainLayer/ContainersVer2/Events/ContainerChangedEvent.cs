using Owen.ProgrammableRelay;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

public class ContainerChangedEvent : DomainEventAsync
{
    public ContainerChangedEvent(IEnumerable<ContainerParameterChangedEvent> events, DeviceDescription deviceDescription)
    {
        DeviceDescription = deviceDescription;
        // Copied to an array, so later changes to the source sequence do not reach handlers.
        Events = events.ToArray();
    }

    /// <summary>
    /// События по измененным параметрам
    /// </summary>
    public ContainerParameterChangedEvent[] Events { get; }
    /// <summary>
    /// И описатель устройства, к которому принадлежит контейнер
    /// </summary>
    public DeviceDescription DeviceDescription { get; }
}
