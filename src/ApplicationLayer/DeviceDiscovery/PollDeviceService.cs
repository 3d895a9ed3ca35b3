/*
 * Polls the main view's device about once a second, reporting connection state to the view through
 * IProgress and offering a password-unlock notice for devices that may be protected. After its
 * 1000 ms delay, each Poll pass registers the next pass with DeviceDiscoveryTask, so polling is a
 * chain of tasks sharing one CancellationTokenSource. StartPollingDevices begins a chain with a
 * new cancellation source, and StopPollingDevices cancels it and waits for the current task. The
 * unlock command built here stops polling while the password dialog runs and starts it again
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    public sealed class PollDeviceService : IPollDeviceService
    {
        private readonly IRememberDeviceAsPasswordProtectedService _rememberDeviceAsPasswordProtected;
        private readonly DeviceDiscoveryTask _deviceDiscoveryTask;
        private readonly IFormView _mainView;

        public PollDeviceService(IRememberDeviceAsPasswordProtectedService rememberDeviceAsPasswordProtected, DeviceDiscoveryTask deviceDiscoveryTask, IFormView mainView)
        {
            _rememberDeviceAsPasswordProtected = rememberDeviceAsPasswordProtected;
            _deviceDiscoveryTask = deviceDiscoveryTask;
            _mainView = mainView;
        }

        public async Task StartPollingDevices(Action<DeviceDescription> successCallback = null)
        {
            try
            {
                await _deviceDiscoveryTask
                    .RegisterNewDiscoveryTaskWithNewCancellationSource(
                        cancellation => Poll(_mainView.Device, _mainView as IProgress<Tuple<int, object>>, cancellation))
                    .WithAggregatedExceptions();
                // The callback runs only when the awaited task ends without exception, and it
                // receives ConnectedDescription as it is at that moment.
                successCallback?.Invoke(_mainView.ConnectedDescription);
            }
            catch (AggregateException e)
            {
                // Handle swallows only cancellations; any other inner exception is rethrown inside
                // a new AggregateException.
                e.Flatten().Handle(item => item is OperationCanceledException);
            }
        }

        public async Task StopPollingDevices()
        {
            try
            {
                // Cancel is skipped when already requested, and an ObjectDisposedException from a
                // disposed source is swallowed below.
                CancellationTokenSource cancellationSource = _deviceDiscoveryTask.DiscoveryCancellation;
                if (!cancellationSource.IsCancellationRequested)
                {
                    cancellationSource.Cancel();
                }
                await WaitForEndDiscoveringDevice().WithAggregatedExceptions();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private async Task Poll(Device device, IProgress<Tuple<int, object>> progressHost, CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                CancellationToken token = cancellationTokenSource.Token;
                // A pass that starts after cancellation returns at once, without touching the
                // device or registering another pass.
                if (token.IsCancellationRequested)
                {
                    return;
                }
                // In offline mode the device is not probed and the TCP link is dropped, but the
                // chain still goes on every second.
                if (!_mainView.Presenter.IsOfflineMode)
                {
                    try
                    {
                        bool isConnectionTest = await device.OpenAndTestConnectionAsync(token).WithAggregatedExceptions();
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        // A successful test reports code 1 with the Dev value and 0f, a failed one
                        // code 0 with the error text; code 5 with an empty string follows either
                        // way.
                        progressHost.Report(isConnectionTest ? new Tuple<int, object>(1, new object[] { device.Dev.Value, 0f }) : new Tuple<int, object>(0, device.Dev.Error));
                        progressHost.Report(new Tuple<int, object>(5, string.Empty));
                        // The password check runs only while IsKnownDeviceMayHavePassword returns
                        // false for this device and description.
                        if (!_rememberDeviceAsPasswordProtected.IsKnownDeviceMayHavePassword(device, _mainView.ConnectedDescription))
                        {
                            await RememberDeviceAsPasswordProtected(device).WithAggregatedExceptions();
                        }
                    }
                    catch (AggregateException e)
                    {
                        // Every inner exception is marked handled, so none escapes the pass and
                        // polling continues. Cancellation is silent, FileNotFoundException and
                        // UnauthorizedAccessException get port-specific texts, and anything else
                        // reports its base message.
                        e.Flatten().Handle(item =>
                        {
                            switch (item)
                            {
                                case OperationCanceledException _:
                                    return true;
                                case FileNotFoundException _:
                                    Error(string.Format(Properties.Resources.SerialPortNotFound, device.SerialPort.PortName));
                                    return true;
                                case UnauthorizedAccessException _:
                                    Error(string.Format(Properties.Resources.SerialPortIsBusy, device.SerialPort.PortName));
                                    return true;
                                default:
                                    Error(item.GetBaseException().Message);
                                    return true;
                            }
                        });

                        // An error is sent as code 5 with the text, followed by code 0 with an
                        // empty string.
                        void Error(string message)
                        {
                            progressHost.Report(new Tuple<int, object>(5, message));
                            progressHost.Report(new Tuple<int, object>(0, string.Empty));
                        }
                    }
                }
                else
                {
                    device.TcpManager.Disconnect();
                }
                
                // When stopped, Task.Delay throws TaskCanceledException, which ends the chain; it
                // is not caught here but is swallowed by the OperationCanceledException handlers
                // in the callers.
                await Task.Delay(1000, token);
                // The next pass reuses the same source and progress host, so a single Cancel stops
                // the whole chain.
                _deviceDiscoveryTask.RegisterNewDiscoveryTask(Poll(device, progressHost, cancellationTokenSource));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private async Task WaitForEndDiscoveringDevice()
        {
            // Only the currently registered task is awaited; with none registered there is nothing
            // to wait for.
            var task = _deviceDiscoveryTask.CurrentDiscoveryTask;
            if (task == null)
            {
                return;
            }
            try
            {
                await task.WithAggregatedExceptions();
            }
            catch (AggregateException e)
            {
                // As in StartPollingDevices, cancellations are swallowed and any other failure is
                // rethrown.
                e.Flatten().Handle(item => item is OperationCanceledException);
            }
        }

        private async Task RememberDeviceAsPasswordProtected(Device device)
        {
            CheckDevicePasswordService service = _mainView.Presenter.CreateCheckDevicePasswordService();
            // When Remember returns true, a notice with a password link is shown; otherwise
            // nothing happens.
            var isKnown = await _rememberDeviceAsPasswordProtected.Remember(_mainView.ConnectedDescription, device, service);
            if (isKnown)
            {
                // The pause and resume callbacks are this service's Stop and Start, so polling
                // halts while the dialog is open and restarts afterwards with a new cancellation
                // source.
                var command = new SetPasswordCommand(service, device, _mainView.Window, StopPollingDevices,
                    () => StartPollingDevices());
                // ShowMessageOnce shows the notice with the "password" link bound to the command.
                _mainView.PopupNotifyService.ShowMessageOnce(
                    new MessageItem(Brand.Current.AppTitle,
                        Properties.Resources.DeviceProtectedByPasswordWithUnlockLink, null,
                        new List<(string, ICommand)>
                        {
                            ("password", command)
                        }), OwenSystemImages.Information);
            }
        }
    }
}
