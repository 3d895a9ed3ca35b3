/*
 * Runs firmware updates through a modal programming view and reports failures through a message
 * stream instead of throwing them. WriteFirmware writes the image and then checks that the device
 * is reachable and that the base-class version check passes. When a system-files writer was
 * supplied, system files are written last. WriteFirmwareToDeadDevice runs only the image write,
 * with no checks afterwards. Both return true only when the dialog ends with DialogResult.Yes. The
 * actual writing goes through IWriteCurrentProgramService.WriteFirmwareAsync, and a shared private
 * helper turns its outcome into Yes or No.
 */
using Microsoft.Win32;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class WriteFirmwareService : BaseWriteFirmwareService, IWriteFirmwareService
    {

        private readonly IWriteCurrentProgramService _writeCurrentProgramService;
        private readonly IWin32Window _ownerWindow;
        private readonly IShowingMessage _showingMessage;
        private readonly string _promptMessage;
        /// <summary>
        /// Optional; when null, the system-file step after a firmware write is skipped.
        /// </summary>
        private readonly DeviceSystemFiles.IWriteDeviceSystemFilesService _writeDeviceSystemFiles;

        public WriteFirmwareService(IWriteCurrentProgramService writeCurrentProgramService, IWin32Window ownerWindow, IShowingMessage showingMessage,
            string promptMessage, IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService, DeviceSystemFiles.IWriteDeviceSystemFilesService writeDeviceSystemFiles = null)
            : base (readDeviceFirmwareVersionService) 
        {
            _writeCurrentProgramService = writeCurrentProgramService ?? throw new ArgumentNullException(nameof(writeCurrentProgramService));
            _ownerWindow = ownerWindow;
            _showingMessage = showingMessage;
            _promptMessage = promptMessage;
            _writeDeviceSystemFiles = writeDeviceSystemFiles;
        }

        public async Task<bool> WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, 
            string text, IDevice device, string deviceName)
        {
            if (showProgrammingViewService == null) { throw new ArgumentNullException(nameof(showProgrammingViewService)); }
            // The async callback closes the view with the result of the local function. That
            // function turns every failure into DialogResult.No, so only a completed write and
            // check yields true.
            return await Task.FromResult(showProgrammingViewService.ShowDialog(
                $"{Resources.String248} {firmware.Version.ToVersion()}", text, 
                async (programmingView) => 
                    programmingView.Close(await WriteFirmwareAndCheckDevice(programmingView)), _ownerWindow) == DialogResult.Yes);

            async Task<DialogResult> WriteFirmwareAndCheckDevice(IProgrammingView programmingView)
            {
                if (programmingView == null) { throw new ArgumentNullException(nameof(programmingView)); }
                try
                {
                    // A failed or cancelled image write stops here, so no device check or
                    // system-file write follows it.
                    if (await WriteFirmware(firmware, programmingView, messageStreamOut) != DialogResult.Yes)
                        return DialogResult.No;

                    // Failures from this check throw and are caught below, which turns them into
                    // messages and DialogResult.No.
                    await CheckDeviceFirmware(device, deviceName, firmware.Version);

                    // The view is passed with an as-cast, so a view that is not an IFirmwareView
                    // arrives as null.
                    if (_writeDeviceSystemFiles != null)
                        await _writeDeviceSystemFiles.Write(programmingView as DeviceSystemFiles.IFirmwareView);

                    return DialogResult.Yes;
                }
                catch (AggregateException ex)
                {
                    // Aggregates report only the innermost message, the two known device
                    // exceptions report their own message, and anything else reports its full
                    // ToString text.
                    messageStreamOut.WriteMessage(ex.Flatten().GetBaseException().Message);
                    return DialogResult.No;
                }
                catch (Exception ex) when (ex is DeviceOfflineException || ex is DeviceSystemFileNotFoundException)
                {
                    messageStreamOut.WriteMessage(ex.Message);
                    return DialogResult.No;
                }
                catch (Exception ex)
                {
                    messageStreamOut.WriteMessage(ex.ToString());
                    return DialogResult.No;
                }
            }
        }

        public async Task<bool> WriteFirmwareToDeadDevice(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text)
        {
            if (showProgrammingViewService == null) { throw new ArgumentNullException(nameof(showProgrammingViewService)); }

            return await Task.FromResult(showProgrammingViewService.ShowDialog(
                $"{Resources.String248} {firmware.Version.ToVersion()}", text,
                async (programmingView) =>
                    programmingView.Close(await WriteFirmware(firmware, programmingView, messageStreamOut)), _ownerWindow) == DialogResult.Yes);
        }

        public bool ShowPromptMessage(string deviceName, string? version = null)
        {
            // With no version the format receives only the device name; otherwise it receives both
            // the name and the version.
            var text = string.IsNullOrEmpty(version)
                ? string.Format(_promptMessage, deviceName)
                : string.Format(_promptMessage, deviceName, version);

            return _showingMessage.ShowMessage(text, MessageBoxButtons.YesNo, OwenSystemImages.Information) == DialogResult.Yes;
        }

        private async Task CheckDeviceFirmware(IDevice device, string deviceName, FirmwareVersion firmwareVersion)
        {
            // An Ethernet TCP session is dropped before the connection test, so the device is
            // probed again after its reboot.
            if (device.ConnectionService is EthernetConnectionService)
            {
                device.TcpManager.Disconnect();
            }

            // Any connection failure is reported as DeviceOfflineException with the device name;
            // the error text from the test is not used.
            if (!device.TestConnection(out var error))
            {
                throw new DeviceOfflineException(string.Format(Resources.FirmwareUpdateFailure, deviceName));
            }

            // The result of the unshown base-class method decides the outcome: false means the
            // update is reported as failed.
            var result = await ShouldNotWriteFirmware(firmwareVersion, device, deviceName);
            if (!result)
            {
                throw new InvalidOperationException(string.Format(Resources.FirmwareUpdateFailure, deviceName));
            }
        }

        private async Task<DialogResult> WriteFirmware(Firmware firmware, IProgrammingView firmwareView, IMessageStreamOut messageAdapter)
        {
            // The stream is disposed in finally on both success and failure, since
            // WriteFirmwareAsync does not dispose it.
            var firmwareStream = new MemoryStream(firmware.Data);
            try
            {
                await _writeCurrentProgramService.WriteFirmwareAsync(firmwareView, firmwareStream, messageAdapter).WithAggregatedExceptions();
                return DialogResult.Yes;
            }
            catch (AggregateException ex)
            {
                var baseEx = ex.Flatten().GetBaseException();
                // A cancellation gets its own message, and any other base exception reports its
                // own message; both paths fall through to return No.
                if (baseEx is OperationCanceledException) { messageAdapter.WriteMessage(Resources.FirmwareLoadingWasCancelled); }
                else { messageAdapter.WriteMessage(baseEx.Message); }
            }
            finally
            {
                firmwareStream.Dispose();
            }
            return DialogResult.No;
        }
    }
}
