/*
 * Keeps an in-memory, append-only list of domain events, each tagged with the aggregate object
 * that raised it. Events can be queried by type and grouped per aggregate.
 */
using Owen.General;
using ProgramRelayFBD.ApplicationLayer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class EventStore : IEventStore
    {
        private readonly List<EventWrapper> _events;

        public EventStore()
        {
            _events = new List<EventWrapper>();
        }

        public void AppendEventToStream(object aggregate, DomainEvent @event)
        {
            if (aggregate == null)
            {
                throw new ArgumentNullException(nameof(aggregate));
            }
            if (@event == null)
            {
                throw new ArgumentNullException(nameof(@event));
            }

            _events.Add(new EventWrapper(aggregate, @event));
        }

        public IEnumerable<IGrouping<object, TEvent>> GetProjectionByEventType<TEvent>()
            where TEvent : DomainEvent
        {
            // The is test also matches subclasses of TEvent. Grouping uses the aggregate's Equals
            // and GetHashCode, with groups in order of first appearance and events in append
            // order. Example: (A, e1), (B, e2), (A, e3) gives A:[e1, e3], B:[e2]. The query is
            // deferred, so it sees every event appended before it is enumerated.
            return _events
                .Where(item => item.Event is TEvent)
                .GroupBy(item => item.Aggregate, item => (TEvent)item.Event);
        }

        private sealed class EventWrapper
        {
            public object Aggregate { get; }

            public DomainEvent Event { get; }

            public EventWrapper(object aggregate, DomainEvent @event)
            {
                Aggregate = aggregate;
                Event = @event;
            }
        }
    }
}
