/*
 * Shows the application updates view over an owner window.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowApplicationUpdatesView
    {
        void Show(IWin32Window owner);
    }
}
