using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Управляет запуском асинхронных задач.
/// </summary>
public interface ITaskManager
{
    /// <summary>
    /// Запустить функцию с задержкой.
    /// </summary>
    /// <param name="callback">Обратный вызов.</param>
    /// <param name="timeout">Таймаут в миллисекундах.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    Task StartTaskWithDelay(Func<CancellationToken, Task> callback, int timeout, CancellationToken cancellationToken);
    /// <summary>
    /// Запустить задачу с задержкой.
    /// </summary>
    /// <param name="timeout">Таймаут в миллисекундах.</param>
    /// <param name="cancellationSource">Контроллер таймаута.</param>
    Task<bool> StartTaskWithDelayAsync(int timeout, CancellationTokenSource cancellationSource);
}
