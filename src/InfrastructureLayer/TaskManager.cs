/*
 * Debounces operations. Each call replaces and cancels the source of the previous call, then waits
 * out a delay, and continues only if no newer call cancelled it in the meantime.
 * StartTaskWithDelay runs a callback after the delay, while StartTaskWithDelayAsync only reports
 * whether the delay passed without cancellation. Both methods share one field, so a call to either
 * one cancels a pending call to the other.
 */
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using Owen.General;
using System;

namespace ProgramRelayFBD.InfrastructureLayer;
/// <summary>
    /// Предоставляет задачи, позволяющие отменить предыдущую операцию и обеспечить выполнение не чаще, чем раз в Х секунд
    /// (троттлинг)
    /// </summary>
    internal sealed class TaskManager : ITaskManager
    {
        /// <summary>
        /// The source of the most recent call; the next call cancels it.
        /// </summary>
        private CancellationTokenSource _сancellationSource;

        /// <inheritdoc />
        public async Task StartTaskWithDelay(Func<CancellationToken, Task> callback, int timeout,
            CancellationToken cancellationToken)
        {
            // This source lives only for the call and is disposed on return, although the field
            // may still refer to it afterwards.
            using (var tmp = new CancellationTokenSource())
            {
                var previousCancellationSource = Interlocked.Exchange(ref _сancellationSource, tmp);
                previousCancellationSource?.TryCancel();

                var cancelToken = _сancellationSource.Token;
                var taskSource = new TaskCompletionSource<bool>();
                // Cancelling the internal source completes taskSource as cancelled, which wakes
                // WhenAny before the delay ends.
                using (var autoEvent = cancelToken.Register(() => taskSource.SetCanceled()))
                {
                    // The delay uses the caller's token, not the internal one, so cancelling the
                    // caller's token also ends the wait early.
                    var delayTask = Task.Delay(timeout, cancellationToken);
                    var waitDelayAndCancellTask = new[] {delayTask, taskSource.Task};
                    await Task.Factory.WhenAny(waitDelayAndCancellTask).WithAggregatedExceptions();

                    // Example: with a timeout of 300, a second call after 100 ms cancels the first
                    // source. The first call wakes and returns without running its callback, and
                    // only the second callback runs, after its own 300 ms.
                    if (cancellationToken.IsCancellationRequested || taskSource.Task.IsCanceled)
                        return;
                    
                    var task = callback?.Invoke(cancellationToken);
                    if (task == null)   
                        return;
                    
                    try
                    {
                        await task.WithAggregatedExceptions();
                    }
                    catch (AggregateException aex)
                    {
                        // Cancellation exceptions from the callback are swallowed; Handle rethrows
                        // any other inner exceptions in a new AggregateException.
                        aex.Handle(item => item is OperationCanceledException);
                    }
                }
            }
        }

        /// <inheritdoc />
        public async Task<bool> StartTaskWithDelayAsync(int timeout, CancellationTokenSource cancellationSource)
        {
            // Here the caller supplies the source, which is stored in the field and cancelled by
            // the next call.
            var previousCancellationSource = Interlocked.Exchange(ref _сancellationSource, cancellationSource);
            previousCancellationSource?.TryCancel();
            
            // A zero timeout returns true at once without waiting, but the previous call has still
            // been cancelled.
            if (timeout == 0)
                return true;

            try
            {
                var token = _сancellationSource.Token;
                var taskSource = new TaskCompletionSource<bool>();
                using (var autoEvent = token.Register(() => taskSource.SetCanceled()))
                {
                    var delayTask = Task.Delay(timeout, token);
                    var waitDelayAndCancellTask = new []{ delayTask, taskSource.Task};
                    await Task.Factory.WhenAny(waitDelayAndCancellTask).WithAggregatedExceptions();

                    // True only when the delay ran out without this call's source being cancelled.
                    return (token.IsCancellationRequested == false) && 
                           (taskSource.Task.IsCanceled == false);
                }
            }
            catch (ObjectDisposedException)
            {
            }

            // Reached when the source was disposed before its token could be read or registered.
            return false;
        }
    }
