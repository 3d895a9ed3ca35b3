/*
 * Holds the current device discovery task and the cancellation source it uses, and swaps them with
 * Interlocked exchanges when a new discovery is registered.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class DeviceDiscoveryTask
    {
        private Task _currentDeviceDiscoveryTask;
        private CancellationTokenSource _discoveryDevicesCancellation;

        public Task CurrentDiscoveryTask => _currentDeviceDiscoveryTask;
        public CancellationTokenSource DiscoveryCancellation => _discoveryDevicesCancellation;

        internal DeviceDiscoveryTask()
        {
            _discoveryDevicesCancellation = new CancellationTokenSource();
        }

        public Task RegisterNewDiscoveryTaskWithNewCancellationSource(Func<CancellationTokenSource, Task> getTask)
        {
            // Installs a fresh source and disposes the previous one; the previous source is not
            // cancelled first.
            Interlocked.Exchange(ref _discoveryDevicesCancellation, new CancellationTokenSource()).Dispose();
            // getTask receives the field as read after the exchange, so it gets the new source.
            Interlocked.Exchange(ref _currentDeviceDiscoveryTask, getTask(this._discoveryDevicesCancellation));

            return _currentDeviceDiscoveryTask;
        }

        /// <summary>
        /// Replaces only the task; the cancellation source stays as it is.
        /// </summary>
        public void RegisterNewDiscoveryTask(Task task)
        {
            Interlocked.Exchange(ref _currentDeviceDiscoveryTask, task);
        }
    }
}
