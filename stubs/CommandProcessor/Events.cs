// Stand-in for the maker's event bus (CommandProcessor): events, their handlers and the aggregator that dispatches them.
namespace CommandProcessor
{
    /// <summary>
    /// Something that happened, published to every registered handler.
    /// </summary>
    public abstract class Event
    {
    }

    /// <summary>
    /// Receives every published event and picks the ones it knows.
    /// </summary>
    public interface IEventHandler
    {
        void Handle(Event @event);
    }

    /// <summary>
    /// Publishes events to the handlers registered with it.
    /// </summary>
    public interface IEventAggregator
    {
        void Publish(Event @event);

        /// <summary>
        /// Registers the handler; disposing the returned object unregisters it.
        /// </summary>
        IDisposable RegisterHandler(IEventHandler handler);
    }

    /// <summary>
    /// Receives the exceptions that handlers throw.
    /// </summary>
    public interface IEventHandlingErrorLogger
    {
        void Write(Exception ex);
    }

    /// <summary>
    /// Dispatches each event to every registered handler; a handler's exception goes to the logger and does not stop the others.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly IEventHandlingErrorLogger _errorLogger;
        private readonly SynchronizationContext _synchronizationContext;
        private readonly List<IEventHandler> _handlers = new List<IEventHandler>();

        /// <param name="errorLogger">Receives the handlers' exceptions; null rethrows them.</param>
        /// <param name="synchronizationContext">Where handlers run; null runs them on the publishing thread.</param>
        public EventAggregator(IEventHandlingErrorLogger errorLogger, SynchronizationContext synchronizationContext)
        {
            _errorLogger = errorLogger;
            _synchronizationContext = synchronizationContext;
        }

        public void Publish(Event @event)
        {
            IEventHandler[] handlers;
            lock (_handlers)
                handlers = _handlers.ToArray();

            foreach (var handler in handlers)
            {
                if (_synchronizationContext == null)
                    Dispatch(handler, @event);
                else
                    _synchronizationContext.Send(_ => Dispatch(handler, @event), null);
            }
        }

        public IDisposable RegisterHandler(IEventHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            lock (_handlers)
                _handlers.Add(handler);
            return new Registration(this, handler);
        }

        /// <summary>
        /// Unregisters every handler.
        /// </summary>
        public void RemoveAllHandlers()
        {
            lock (_handlers)
                _handlers.Clear();
        }

        private void Dispatch(IEventHandler handler, Event @event)
        {
            try
            {
                handler.Handle(@event);
            }
            catch (Exception exception) when (_errorLogger != null)
            {
                _errorLogger.Write(exception);
            }
        }

        private sealed class Registration : IDisposable
        {
            private EventAggregator _owner;
            private readonly IEventHandler _handler;

            public Registration(EventAggregator owner, IEventHandler handler)
            {
                _owner = owner;
                _handler = handler;
            }

            public void Dispose()
            {
                var owner = Interlocked.Exchange(ref _owner, null);
                if (owner == null)
                    return;
                lock (owner._handlers)
                    owner._handlers.Remove(_handler);
            }
        }
    }
}
