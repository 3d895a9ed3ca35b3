using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Способен запускать фоновые задачи.
/// </summary>
public interface ITaskLauncher
{
    /// <summary>
    /// Отменить предыдущую задачу и запустить следующую.
    /// </summary>
    Task<TResult> CancelPreviousTaskAndRunNext<TResult>(Func<Task<TResult>> callback,CancellationTokenSource cancellationSource);

    /// <summary>
    /// Отменить предыдущую задачу и запустить следующую.
    /// </summary>
    Task CancelPreviousTaskAndRunNext(Func<Task> callback, CancellationTokenSource cancellationSource);
}
