/*
 * Domain event carrying an ElementNetReading and the element version number reported with it, both
 * fixed at construction.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class OldElementNetReadingDiscoveredEvent : DomainEvent
{
    public int ElementVersion { get; }

    public ElementNetReading Element { get; }

    public OldElementNetReadingDiscoveredEvent(int elementVersion,
                                               ElementNetReading element)
    {
        ElementVersion = elementVersion;
        Element = element;
    }
}
