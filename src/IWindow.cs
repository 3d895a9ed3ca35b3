/*
 * Gives access to the underlying form.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public interface IWindow
    {
        Form Window { get; }
    }
}
