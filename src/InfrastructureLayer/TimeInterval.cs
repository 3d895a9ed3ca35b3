using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer
{
    /// <summary>
    /// Выполняет задержку с возможностью завершения задержки по требованию без потери этой задержки.
    /// </summary>
    /// <remarks>Потоко-безопасен.</remarks>
    public sealed class TimeInterval : IDisposable
    {
        /// <summary>
        /// Replaced on every Begin, so End waits on the latest interval.
        /// </summary>
        private TaskCompletionSource<bool> _timerTaskSource;
        private readonly System.Threading.Timer _timer;
        private bool _disposed = false;
        
        public TimeInterval()
        {
            // A timer tick completes the current interval with TrySet, so a late tick or one after
            // cancellation does nothing.
            _timer = new System.Threading.Timer((o) => { _timerTaskSource?.TrySetResult(false); });
        }

        /// <summary>
        /// Начала задержки.
        /// </summary>
        /// <param name="delayMs">Длительность задержки. Внимание: ноль не эквивалентно методу Deley(), а фактически указывает на то,
        /// что задержка очень маленькая.</param>
        public void Begin(int delayMs)
        {
            var newTaskSource = new TaskCompletionSource<bool>();
            Interlocked.Exchange(ref _timerTaskSource, newTaskSource);
            // Single shot: the period is Infinite, and a new Begin restarts the countdown.
            _timer.Change(delayMs, Timeout.Infinite);
        }

        /// <summary>
        /// Ожидает конец задержки.
        /// </summary>
        /// <param name="token">Маркер для отмены результирующей задачи.</param>
        /// <returns>Результирующая задача.</returns>
        /// <exception cref="InvalidOperationException">Начало задержки не было вызвано.</exception>
        public async Task End(CancellationToken token)
        {
            // End is valid only after Begin has been called at least once.
            var source = _timerTaskSource;
            if (source == null) 
                throw new InvalidOperationException();

            // Cancelling the token cancels only the wait for this interval.
            var waitSource = new TaskCompletionSource<bool>();
            using (token.Register(() => waitSource.TrySetCanceled()))
            {
                await (await Task.WhenAny(source.Task, waitSource.Task)).WithAggregatedExceptions();
            }
        }
        #region IDisposable Members

        public void Dispose()
        {
            if (_disposed)
                return;
            
            _timer.Dispose();
            
            _disposed = true;
        }
        #endregion
    }
}
