/*
 * Asks for a new macro name over an owner window and returns it.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IEnterNewMacroNameService
    {
        string Enter(IWin32Window owner);
    }
}
