/*
 * Domain event that wraps one set of container changes, stored as given with no checks.
 */
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

public class ContainerParameterChangedEvent : DomainEvent
{
    public ContainerParameterChangedEvent(ContainerChanges changes)
    {
        Changes = changes;
    }

    public ContainerChanges Changes { get; }
}
