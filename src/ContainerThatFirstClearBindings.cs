using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    /// <summary>
    /// The components of a form or control that, when disposed, first unbind the controls of their owner, so no
    /// binding reads a list that is being disposed.
    /// </summary>
    public sealed class ContainerThatFirstClearBindings : Container
    {
        private readonly Control _owner;

        public ContainerThatFirstClearBindings(Control owner)
        {
            _owner = owner;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _owner != null)
            {
                ClearBindings(_owner);
            }
            base.Dispose(disposing);
        }

        private static void ClearBindings(Control control)
        {
            control.DataBindings.Clear();
            if (control is DataGridView grid)
            {
                grid.DataSource = null;
            }
            else if (control is ListControl list)
            {
                list.DataSource = null;
            }
            foreach (Control child in control.Controls)
            {
                ClearBindings(child);
            }
        }
    }
}
