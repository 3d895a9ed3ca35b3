/*
 * Domain event carrying an element's unique id and the new title text assigned to it.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class ElementTitleChangedEvent : DomainEvent
{
    public Guid ElementUId { get; }
    public string Title { get; }

    public ElementTitleChangedEvent(Guid elementUId, string title)
    {
        ElementUId = elementUId;
        Title = title;
    }
}
