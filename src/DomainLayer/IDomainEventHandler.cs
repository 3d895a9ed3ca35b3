/*
 * Handles one domain event type; it is contravariant, so a handler for a base event also serves
 * derived events.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer;

public interface IDomainEventHandler<in TEvent>
    where TEvent : DomainEvent
{
    void Handle(TEvent @event);
}
