/*
 * Shows the device settings dialog for the given DeviceSettingsPresenter.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowDeviceSettingsView
    {
        void ShowDialog(DeviceSettingsPresenter deviceSettingsPresenter);
    }
}
