// Stand-in for the maker's domain-event bus (Owen.General): event bases and a static dispatcher.
using System.Threading.Tasks;

namespace Owen.General
{
    /// <summary>An object that registered handlers for events and can take them off again.</summary>
    public interface IEventRegistrationRemover
    {
        void RemoveRegistration();
    }

    /// <summary>Base of every event that is handled synchronously.</summary>
    public abstract class DomainEvent
    {
    }

    /// <summary>Base of every event whose handlers return a task.</summary>
    public abstract class DomainEventAsync
    {
    }

    /// <summary>
    /// Static bus: handlers are registered per event type and removed by disposing the remover that
    /// registration returns; raising calls every handler registered for the event's type or a base of it.
    /// </summary>
    public static class DomainEvents
    {
        private static readonly object Sync = new object();
        private static readonly List<Registration> Registrations = new List<Registration>();

        internal sealed class Registration
        {
            public Type EventType;
            public Func<object, Task?> Handler;
        }

        /// <summary>
        /// Removes the registrations it holds when disposed; removers combine with <see cref="Union"/>, and enumerate as
        /// one remover a registration.
        /// </summary>
        public sealed class DomainEventRegistrationRemover : IDisposable, IEnumerable<IDisposable>
        {
            private readonly List<Registration> _registrations;

            internal DomainEventRegistrationRemover(IEnumerable<Registration> registrations)
            {
                _registrations = registrations.ToList();
            }

            /// <summary>A remover that removes both this one's and the other's registrations.</summary>
            public DomainEventRegistrationRemover Union(DomainEventRegistrationRemover other)
            {
                return new DomainEventRegistrationRemover(_registrations.Concat(other._registrations));
            }

            public IEnumerator<IDisposable> GetEnumerator() =>
                _registrations.Select(registration => (IDisposable)new DomainEventRegistrationRemover(new[] { registration })).GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            public void Dispose()
            {
                lock (Sync)
                {
                    foreach (var registration in _registrations)
                    {
                        Registrations.Remove(registration);
                    }
                }
            }
        }

        public static DomainEventRegistrationRemover RegisterHandler<T>(Action<T> handler) where T : DomainEvent
        {
            return Add(typeof(T), ev => { handler((T)ev); return null; });
        }

        public static DomainEventRegistrationRemover RegisterAsyncHandler<T>(Func<T, Task> handler) where T : DomainEventAsync
        {
            return Add(typeof(T), ev => handler((T)ev));
        }

        /// <summary>Calls every handler registered for the event's type, in the order of registration.</summary>
        public static void Raise<T>(T domainEvent) where T : DomainEvent
        {
            foreach (var handler in HandlersFor(domainEvent.GetType()))
            {
                handler(domainEvent);
            }
        }

        /// <summary>Creates the event only when a handler waits for it, then raises it.</summary>
        public static void RaiseWithDeferredCreation<T>(Func<T> createEvent) where T : DomainEvent
        {
            if (HandlersFor(typeof(T)).Count > 0)
            {
                Raise(createEvent());
            }
        }

        /// <summary>Runs every asynchronous handler registered for the event's type, one after another.</summary>
        public static async Task RaiseAsync<T>(T domainEvent) where T : DomainEventAsync
        {
            foreach (var handler in HandlersFor(domainEvent.GetType()))
            {
                await handler(domainEvent)!;
            }
        }

        /// <summary>Creates the event only when an asynchronous handler waits for it, then raises it.</summary>
        public static Task RaiseWithDeferredCreationAsync<T>(Func<T> createEvent) where T : DomainEventAsync
        {
            return HandlersFor(typeof(T)).Count > 0 ? RaiseAsync(createEvent()) : Task.CompletedTask;
        }

        private static DomainEventRegistrationRemover Add(Type eventType, Func<object, Task?> handler)
        {
            var registration = new Registration { EventType = eventType, Handler = handler };
            lock (Sync)
            {
                Registrations.Add(registration);
            }
            return new DomainEventRegistrationRemover(new[] { registration });
        }

        private static List<Func<object, Task?>> HandlersFor(Type eventType)
        {
            lock (Sync)
            {
                return Registrations.Where(item => item.EventType.IsAssignableFrom(eventType)).Select(item => item.Handler).ToList();
            }
        }
    }
}
