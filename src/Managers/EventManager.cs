using System;
using System.ComponentModel;

namespace ProgramRelayFBD.Managers
{
    /// <summary>
    /// Обработчики событий, хранимые по ключу-объекту: событие с методами add/remove держит свои
    /// обработчики здесь и вызывает их через <see cref="Fire"/>.
    /// </summary>
    public sealed class EventManager : IDisposable
    {
        private readonly EventHandlerList _handlers = new EventHandlerList();

        public void AddHandler(object key, Delegate handler)
        {
            _handlers.AddHandler(key, handler);
        }

        public void RemoveHandler(object key, Delegate handler)
        {
            _handlers.RemoveHandler(key, handler);
        }

        /// <summary>
        /// Вызывает обработчики события с ключом <paramref name="key"/>.
        /// </summary>
        public void Fire(object key, object sender, EventArgs e)
        {
            var handler = _handlers[key];
            if (handler is EventHandler eventHandler)
                eventHandler(sender, e);
            else
                handler?.DynamicInvoke(sender, e);
        }

        public void Dispose()
        {
            _handlers.Dispose();
        }
    }
}
