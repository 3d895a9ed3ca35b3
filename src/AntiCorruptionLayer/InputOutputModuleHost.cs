/*
 * Module host built around one device description. Messages and error details go to MessageBoxEx
 * with the current brand's application title, and module descriptions come from the shared
 * ModuleDescriptionAgent. Notifications, context commands and slot numbers are not supported and
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.AntiCorruptionLayer
{
    public sealed class InputOutputModuleHost : IModuleHost, IModuleDescriptionSource
    {
        private readonly DeviceDescription _deviceDescription;

        internal InputOutputModuleHost(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null) =>
            Owen.ExternalInterfaces.MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner, hyperLinkProcessor);

        public void ShowNotification(string title, string message, Image image)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The owner window is not passed on; only the exception and the title reach the dialog.
        /// </summary>
        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner) =>
            Owen.ExternalInterfaces.MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle);

        public DeviceDescription GetDeviceDescription() => _deviceDescription;
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => 
            throw new NotSupportedException();

        public uint GetFreeSlotNumber() => throw new NotSupportedException();

        /// <summary>
        /// Reads from the process-wide agent instance rather than from the stored device
        /// description.
        /// </summary>
        public IEnumerable<DeviceDescription> GetModuleDescriptions() => 
            ModuleDescriptionAgent.Instance.GetModuleDescriptions();
    }
}
