/*
 * Device settings view that exposes its IWin32Window and shows a dialog for a presenter over an
 * owner.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings
{
    public interface IDeviceSetingsView
    {
        IWin32Window Window { get; }
        void ShowDialog(DeviceSettingsPresenter presenter, IWin32Window owner);
    }
}
