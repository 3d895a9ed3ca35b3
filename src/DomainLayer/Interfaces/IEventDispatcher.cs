namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Dispatches events by argument type to registered actions.
/// </summary>
public interface IEventDispatcher
{
    /// <summary>
    /// Register new event to dispatcher.
    /// </summary>
    /// <typeparam name="T">Event Arguments.</typeparam>
    /// <param name="action">Action.</param>
    /// <returns>Disposable object.</returns>
    public IDisposable Register<T>(Action<T> action);

    /// <summary>
    /// Method that raise event by event arguments.
    /// </summary>
    /// <typeparam name="T">Event Arguments.</typeparam>
    /// <param name="args">Event Arguments.</param>
    public void Raise<T>(T args);
}
