/*
 * Writes firmware images to a device through the programming controller and asks the user for
 * confirmation. Both public write entry points ignore their view, text and device arguments and
 * share one path. That path wraps the firmware bytes in a stream and sends them with a
 * FirmwareDeviceLoader that carries the firmware version string.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    public sealed class DefaultWriteFirmwareService : BaseWriteFirmwareService, IWriteFirmwareService
    {
        readonly IProgrammingController _programmingController;
        readonly IProjectSettingsFacade _projectSettingsFacade;
        readonly IShowingMessage _showingMessage;
        readonly string _promptMessage;
        public DefaultWriteFirmwareService(IProgrammingController programmingController, IProjectSettingsFacade projectSettingsFacade, IShowingMessage showingMessage, string promptMessage, IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService) : base(readDeviceFirmwareVersionService)
        {
            _programmingController = programmingController;
            _projectSettingsFacade = projectSettingsFacade;
            _showingMessage = showingMessage;
            _promptMessage = promptMessage;
        }
        public Task<bool>WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text, IDevice device, string __)
        {
            return WriteFirmware(firmware, messageStreamOut);
        }
        public Task<bool> WriteFirmwareToDeadDevice(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text)
        {
            return WriteFirmware(firmware, messageStreamOut);
        }
        /// <summary>
        /// The prompt format receives the device name as argument 0 and, only when version is
        /// non-empty, the version as argument 1. The method returns true only when the user answers
        /// Yes.
        /// </summary>
        public bool ShowPromptMessage(string deviceName, string version = null)
        {
            var message = string.IsNullOrEmpty(version) ? string.Format(_promptMessage, deviceName) : string.Format(_promptMessage, deviceName, version);
            return _showingMessage.ShowMessage(message, MessageBoxButtons.YesNo, OwenSystemImages.Information) == DialogResult.Yes;
        }
        async Task<bool> WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut)
        {
            // The stream is disposed only after the awaited programming call finishes, so the
            // controller can read it for the whole write.
            using (var memory = new MemoryStream(firmware.Data)) {
                return await _programmingController.Programming(memory, new FirmwareDeviceLoader(firmware.Version.ToString(), _projectSettingsFacade), messageStreamOut);
            }
        }
    }
}
