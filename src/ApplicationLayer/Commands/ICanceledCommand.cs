using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Commands;

/// <summary>
/// Команда с возможностью отмены.
/// </summary>
public interface ICanceledCommand<in T> : ICommand<T>
{
    /// <summary>
    /// Отменить комманду
    /// </summary>
    void Cancel();
}
