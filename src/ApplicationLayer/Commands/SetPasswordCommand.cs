/*
 * Lets the user set a new device password while background device search is paused. It awaits the
 * pause callback, runs CreateNewPassword on the given parent window, and awaits the resume
 * callback whatever the outcome.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public sealed class SetPasswordCommand : ICommand
    {
        private readonly CheckDevicePasswordService _service;
        private readonly Device _device;
        private readonly IWin32Window _parent;
        private readonly Func<Task> _pauseDeviceSearch;
        private readonly Func<Task> _resumeSearch;

        public SetPasswordCommand(CheckDevicePasswordService service, Device device, IWin32Window window,
            Func<Task> pauseDeviceSearch, Func<Task> resumeSearch)
        {
            _service = service ?? throw new ArgumentNullException(nameof(service));
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _parent = window ?? throw new ArgumentNullException(nameof(window));
            _pauseDeviceSearch = pauseDeviceSearch ?? throw new ArgumentNullException(nameof(pauseDeviceSearch));
            _resumeSearch = resumeSearch ?? throw new ArgumentNullException(nameof(resumeSearch));
        }

        public async void Execute()
        {
            // The pause is awaited before the dialog, so the dialog opens only after the pause
            // task has finished.
            await _pauseDeviceSearch();
            try
            {
                // The message is the bold wrong-password heading and its body, separated by a
                // blank line. A cancelled dialog arrives as OperationCanceledException and is
                // swallowed, while other exceptions still run finally before leaving.
                _service.CreateNewPassword(_device, Properties.Resources.WrongPasswordBold + Environment.NewLine + Environment.NewLine + Properties.Resources.WrongPassword, _parent);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Resume sits in finally, so search restarts after success, cancellation or any
                // other exception.
                await _resumeSearch();
            }
        }
    }
}
