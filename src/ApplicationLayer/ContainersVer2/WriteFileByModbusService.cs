/*
 * Wraps device Modbus file writes and turns their failures into user-facing exceptions. Commands
 * such as stopping logic or rebooting are sent as short text files, encoded with the device
 * description's code page, to fixed file addresses. Every write goes through one of two error
 * handlers chosen by writingProgram. The user-program handler maps Modbus faults to
 * ModbusException and any other non-cancellation fault to InvalidOperationException. The firmware
 * handler rethrows cancellation and otherwise raises ModbusException or DeviceOfflineException
 * naming the device.
 */
using Modbus;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class WriteFileByModbusService : IWriteFileByModbusService
    {
        private readonly DeviceDescription _deviceDescription;

        public WriteFileByModbusService(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;
        }
        public Task WriteFile(Stream fileStream, ushort fileAddress, Action<int> getProgress, string password, IDevice device, CancellationToken cancellationToken, int timeout = 0, bool writingProgram = true)
        {
            // The flag only picks the error handler; the device call itself is identical in both
            // branches.
            return writingProgram ? HandleUserProgramDeviceException(() => device.WriteFileByModbus(fileStream, fileAddress, getProgress, password, cancellationToken, timeout))
                : HandleFirmwareDeviceException(() => device.WriteFileByModbus(fileStream, fileAddress, getProgress, password, cancellationToken, timeout));
        }

        public Task DisableLogic(string password, IDevice device, CancellationToken cancellationToken, bool writingProgram = true)
        {
            // Stopping logic and rebooting differ only in the text and file address they pass to
            // WriteCommandFile.
            return WriteCommandFile("stopProgramm", 0x5000, password, device, cancellationToken, writingProgram);
        }

        public Task RebootDevice(string password, IDevice device, CancellationToken cancellationToken, bool writingProgram = true)
        {
            return WriteCommandFile("I will restart the device now!", 0xDEAD, password, device, cancellationToken, writingProgram);
        }

        public Task<bool> CheckDevicePassword(string password, IDevice device, CancellationToken token)
        {
            return device.IsPasswordMatch(password, token);
        }

        public void CloseDeviceConnection(IDevice device)
        {
            device.CloseConnection();
        }

        private async Task WriteCommandFile(string commandName, ushort fileAddress, string password, IDevice device, CancellationToken cancellationToken, bool writingProgram = true)
        {
            // The command text becomes the file body, encoded with the device code page so that
            // the device receives the expected bytes.
            using var stream = new MemoryStream(Encoding.GetEncoding(_deviceDescription.CodePage).GetBytes(commandName));

            if(writingProgram)
                await HandleUserProgramDeviceException(() => 
                    device.WriteFileByModbus(stream, fileAddress, null, password, cancellationToken)).WithAggregatedExceptions();
            else
                await HandleFirmwareDeviceException(() => 
                    device.WriteFileByModbus(stream, fileAddress, null, password, cancellationToken)).WithAggregatedExceptions();
        }

        private static async Task HandleUserProgramDeviceException(Func<Task> func)
        {
            try
            {
                await func().WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                // Handle rethrows any exception its predicate rejects as a new AggregateException.
                // A recognized fault instead throws straight out of the predicate, so the first
                // non-cancellation fault in the flattened list decides what is thrown.
                ex.Flatten().Handle((exception) => 
                {
                    switch (exception) 
                    {
                        // Returning false leaves cancellations unhandled, so they reach the caller
                        // wrapped in an AggregateException.
                        case OperationCanceledException: 
                            return false;
                        case SlaveException:
                        case InvalidModbusRequestException:
                            throw new ModbusException(Resources.UserProgramWritingWithError, exception);
                        default: 
                            throw new InvalidOperationException(Resources.UserProgramNotLoaded, exception);                    
                    }
                });
            }
        }

        private async Task HandleFirmwareDeviceException(Func<Task> func)
        {
            try
            {
                await func().WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                // Only the innermost exception of the flattened aggregate is examined, so nested
                // wrappers do not hide a cancellation or a Modbus fault.
                var baseException = ex.Flatten().GetBaseException();
                switch (baseException) 
                {
                    case OperationCanceledException: 
                        // A bare throw rethrows the caught AggregateException, not the extracted
                        // base exception.
                        throw;
                    case SlaveException:
                    case InvalidModbusRequestException:
                        throw new ModbusException(string.Format(Resources.FirmwareUpdateFailure, _deviceDescription.Name), baseException);
                    default: 
                        throw new DeviceOfflineException(string.Format(Resources.FirmwareWritingOffileError, _deviceDescription.Name), baseException);
                }
            }
        }
    }
}
