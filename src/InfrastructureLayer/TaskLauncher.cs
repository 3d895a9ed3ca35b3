/*
 * Runs asynchronous operations so that only the latest one is current. Each call cancels the
 * source from the previous call, waits for the previous task to finish while ignoring its failure,
 * then starts the new callback and records its task. Callers pass in the cancellation source that
 * the next call will cancel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer
{
    /// <summary>
    /// Отвечает за запуск задач.
    /// </summary>
     internal sealed class TaskLauncher : ITaskLauncher
    {
        /// <summary>
        /// Starts as a completed task, so the first call has nothing to wait for.
        /// </summary>
        private Task _task = Task.FromResult(false);
        private CancellationTokenSource _cancellation;

        /// <inheritdoc />
        public async Task<TResult> CancelPreviousTaskAndRunNext<TResult>(Func<Task<TResult>> callback,
                                                                 CancellationTokenSource cancellationSource)
        {
            await CancelPreviousTask(cancellationSource);

            var task = callback();
            SetCurrentTask(task);

            // The caller receives the new task's result or its exception.
            return await task.WithAggregatedExceptions();
        }

        /// <inheritdoc />
        public async Task CancelPreviousTaskAndRunNext(Func<Task> callback, CancellationTokenSource cancellationSource)
        {
            await CancelPreviousTask(cancellationSource);

            var task = callback();
            SetCurrentTask(task);

            await task.WithAggregatedExceptions();
        }

        private async Task CancelPreviousTask(CancellationTokenSource cancellationSource)
        {
            // Swaps in the new source atomically and cancels the one from the previous call; on
            // the first call there is none.
            var previousCancellationSource = Interlocked.Exchange(ref _cancellation, cancellationSource);
            previousCancellationSource?.TryCancel();

            // Waiting lets the previous task end before the next one starts. Its exceptions,
            // including cancellation, are swallowed, and only the new task's outcome reaches the
            // caller.
            try
            {
                await _task;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void SetCurrentTask(Task task)
        {
            Interlocked.Exchange(ref _task, task);
        }
    }
}
