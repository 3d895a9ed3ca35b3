/*
 * Shows a dialog over an owner and returns its DialogResult.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowDialog
    {
        System.Windows.Forms.DialogResult ShowDialog(IWin32Window owner);
    }
}
