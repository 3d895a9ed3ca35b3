/*
 * Shared Modbus probe for discovery services. It reads three string parameters at fixed register
 * addresses from a slave and stores them in Dev, Ver and SerialNumber. The synchronous helper
 * blocks on each read and records a failure in Dev.Error. The asynchronous helper races the first
 * read against cancellation, reads the other two, and turns cancellation into a false result.
 * Subclasses supply the transport, address and timeouts, and DetectSwitchingDeviceService chooses
 * how slots are reached from the extension slot count.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Modbus;
using Modbus.Device;
using Owen.General;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.Cryptography;
using Owen.MxProtocolCommon.DataConverters;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    internal abstract class BaseDiscoverModbusDeviceService : IDiscoveringDeviceService
    {
        public abstract bool DiscoverDevice(Device device);

        public abstract Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

        protected bool DiscoverDevice(Device device, byte deviceAddress, ModbusMaster modbusMaster)
        {
            // A new connection and converter are created per call, so nothing carries over between
            // probes except the ModbusMaster that is passed in.
            var modbusCommunication = new ModbusConnection(deviceAddress, new MxDesCrypter());
            var stringConverter = new StringConverter(16);
            try
            {
                // .Result blocks until each read finishes; a failed read throws, and any fields
                // after it keep their previous values.
                device.Dev.Value = modbusCommunication.ReadParameter(modbusMaster, 61440, 16, stringConverter).Result;
                device.Ver.Value = modbusCommunication.ReadParameter(modbusMaster, 61456, 16, stringConverter).Result;
                device.SerialNumber = modbusCommunication.ReadParameter(modbusMaster, 61572, 16, stringConverter).Result;
                return true;
            }
            catch (Exception e)
            {
                // GetBaseException unwraps the AggregateException that .Result raised, so the
                // innermost message is stored.
                device.Dev.Error = e.GetBaseException().Message;
                return false;
            }
        }

        protected virtual async Task<bool> DiscoverDeviceAsync(Device device, byte deviceAddress, ModbusMaster modbusMaster,
            CancellationToken cancellationToken)
        {
            var modbusCommunication = new ModbusConnection(deviceAddress, new MxDesCrypter());
            var stringConverter = new StringConverter(16);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The first read is raced against a TaskCompletionSource that only the token's
                // registration cancels, so cancellation ends the wait even if the read itself
                // ignores the token.
                var taskSource = new TaskCompletionSource<bool>();
                Task<string> task = modbusCommunication.ReadParameter(modbusMaster, 61440, 16, stringConverter, cancellationToken);
                Task[] tasks = { taskSource.Task, task };
                using (cancellationToken.Register(() => taskSource.TrySetCanceled()))
                {
                    // WhenAny returns once either task finishes; leaving the using block disposes
                    // the registration, so a later cancel no longer touches taskSource.
                    await Task.WhenAny(tasks).WithAggregatedExceptions();
                    // taskSource completes only through cancellation, so IsCanceled here means the
                    // token fired first; the read is abandoned and nothing is written.
                    if (taskSource.Task.IsCanceled)
                    {
                        return false;
                    }
                }
                // Here the read task finished first; if it failed, .Result rethrows the failure
                // wrapped in AggregateException, which the catch below handles.
                device.Dev.Value = task.Result;
                cancellationToken.ThrowIfCancellationRequested();

                // Ver and SerialNumber are read one after the other with the token passed straight
                // to the reads, without the race used for the first read.
                device.Ver.Value =
                    await modbusCommunication.ReadParameter(modbusMaster, 61456, 16, stringConverter, cancellationToken)
                        .WithAggregatedExceptions();
                device.SerialNumber =
                    await modbusCommunication.ReadParameter(modbusMaster, 61572, 16, stringConverter, cancellationToken)
                    .WithAggregatedExceptions();
                return true;
            }
            catch (AggregateException exceptions)
            {
                // Failures that come after cancellation return false without touching Dev.Error.
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }
                // Flatten and GetBaseInnerException reduce nested aggregates to a single
                // exception; a SlaveException gets the generic connection-error text instead of
                // its own message.
                var e = exceptions.Flatten().GetBaseInnerException();
                device.Dev.Error = e is SlaveException ? Properties.Resources.DeviceConnectionError : e.Message;
                // Only the first inner exception is checked: an InvalidOperationException or
                // IOException is rethrown to the caller with Dev.Error already set, and any other
                // exception yields false.
                if (exceptions.InnerException is InvalidOperationException || exceptions.InnerException is System.IO.IOException)
                {
                    throw;
                }
                return false;
            }
        }

        public BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device,
            DeviceDescription deviceDescription)
        {
            BaseSwitchToEachDeviceService switchToDeviceService;
            // Zero slots gives a single device, and two slots give a container proxy that also
            // needs the description's code page. Any other count, for example 1, throws
            // NotSupportedException carrying that count.
            switch (deviceDescription.ExtensionSlotCount)
            {
                case 0:
                    switchToDeviceService = new SwitchToSingleDeviceService(device);
                    break;
                case 2:
                    switchToDeviceService = new SwitchToContainerProxyDevice(device, deviceDescription.CodePage);
                    break;
                default:
                    throw new NotSupportedException(deviceDescription.ExtensionSlotCount.ToString());
            }
            return switchToDeviceService;
        }
    }
}
