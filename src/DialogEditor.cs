/*
 * Base for editors that open their own modal window; the edit style is Modal for every context,
 * null included.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace ProgramRelayFBD
{
    public abstract class DialogEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
