/*
 * Appends domain events per aggregate, and returns events of one type grouped by an object key.
 */
using Owen.General;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Хранилище событий
/// </summary>
public interface IEventStore
{
    void AppendEventToStream(object aggregate, DomainEvent @event);
    IEnumerable<IGrouping<object, TEvent>> GetProjectionByEventType<TEvent>() where TEvent : DomainEvent;
}
