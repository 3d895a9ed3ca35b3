/*
 * Creates the password match dialog for one device, wiring it to a presenter that uses the device,
 * the notification service and the given mismatch message.
 */
using System;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer
{
    internal class DevicePasswordFactory : IDevicesPasswordFactory
    {
        private readonly Device _device;
        private readonly IShowingMessage _notifyService;

        public DevicePasswordFactory(Device device, IShowingMessage notifyService)
        {
            // Both dependencies are required; a null argument fails at construction rather than
            // when a form is created.
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
        }

        public IPasswordForm CreatePasswordMatchForm(string matchErrorMessage)
        {
            // Each call returns a new form with its own presenter.
            return new PasswordMatchForm(new PasswordFormPresenter(_device, _notifyService,        matchErrorMessage))
            {
                Text = Resources.PasswordEnterTitle
            };
        }
    }
}
