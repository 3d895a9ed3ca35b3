/*
 * Module host for the password container of one device. It forwards all user messages to the
 * injected IShowingMessage and turns password queries into calls on ICheckDevicePasswordService
 * with the stored Device. It is exported through MEF as IModuleHost. Context commands and slot
 * numbers are not supported and throw NotSupportedException.
 */
using Nevron.UI.WinForm.Controls;
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.AntiCorruptionLayer
{
    [Export(typeof(IModuleHost))]
    public sealed class PasswordContainerHost: IPasswordConteinerHost
    {
        private readonly Device _device;
        private readonly DeviceDescription _deviceDescription;
        private readonly ICheckDevicePasswordService _checkDevicePasswordService;
        private readonly IShowingMessage _messageShower;

        public PasswordContainerHost(DeviceDescription deviceDescription, Device device,
            ICheckDevicePasswordService  checkDevicePasswordService, IShowingMessage messageShower)
        {
            // All four constructor arguments are required; a null one throws ArgumentNullException
            // at construction time.
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _checkDevicePasswordService =
                checkDevicePasswordService ?? throw new ArgumentNullException(nameof(checkDevicePasswordService));
            _messageShower = messageShower ?? throw new ArgumentNullException(nameof(messageShower));
            _deviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(_deviceDescription));
        }

		public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => 
            throw new NotSupportedException();

        public uint GetFreeSlotNumber() => throw new NotSupportedException();

		public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null) =>
            _messageShower.ShowMessage(text, buttons, image, owner, hyperLinkProcessor);

        public void ShowNotification(string title, string message, Image image) => _messageShower.ShowNotification(title, message, image);

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner) => 
            _messageShower.ShowErrorMessageWithDetails(exception, owner);

        /// <summary>
        /// The service is asked to check an empty password, so its true result is taken to mean the
        /// device has no password set.
        /// </summary>
        public Task<bool> IsNotPasswordProtected(CancellationToken token) =>
            _checkDevicePasswordService.CheckDevicePassword(string.Empty, _device, token);

        /// <summary>
        /// The argument order differs from the service call: the device comes first, then the new
        /// and old passwords; the token defaults to none.
        /// </summary>
        public Task SetNewPasswordForDevice(string newPassword, string oldPassword, CancellationToken token = default) => 
            _checkDevicePasswordService.ReplaceDevicePassword(_device, newPassword, oldPassword, token);

        public DeviceDescription GetDeviceDescription() => _deviceDescription;
    }
}
