using System;
using System.ComponentModel;

namespace ProgramRelayFBD.Managers
{
    /// <summary>
    /// Runs a clean-up action once a component is disposed: handlers that a window or control
    /// attached to longer-lived objects are detached with it.
    /// </summary>
    public static class DisposedComponent
    {
        /// <summary>
        /// Runs <paramref name="onDisposed"/> when <paramref name="component"/> is disposed, once.
        /// </summary>
        public static void Register(IComponent component, Action onDisposed)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (onDisposed == null)
                throw new ArgumentNullException(nameof(onDisposed));

            EventHandler handler = null;
            handler = (sender, e) =>
            {
                component.Disposed -= handler;
                onDisposed();
            };
            component.Disposed += handler;
        }
    }
}
