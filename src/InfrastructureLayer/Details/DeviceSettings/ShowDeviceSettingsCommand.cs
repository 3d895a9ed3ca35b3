/*
 * Opens device settings from the main form: Execute creates a settings view, passes it to the main
 * presenter with a progress form bound to form and view, and disposes the view once that call
 * returns.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DeviceSettings
{
    public sealed class ShowDeviceSettingsCommand : ICommand
    {
        private readonly IFormView _mainForm;

        public ShowDeviceSettingsCommand(IFormView mainForm)
        {
            _mainForm = mainForm;
        }
        public void Execute()
        {
            using var settingsDeviceView = new DeviceSettingsView();
            _mainForm.Presenter.ShowDeviceSettings(settingsDeviceView, _mainForm, new ShowProgressForm(_mainForm, settingsDeviceView));
        }
    }
}
