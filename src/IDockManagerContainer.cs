/*
 * Exposes the docking manager of a window.
 */
using Nevron.UI.WinForm.Docking;

namespace ProgramRelayFBD
{
    public interface IDockManagerContainer
    {
        NDockManager DockManager { get; }
    }
}
