/*
 * Opens a modal color dialog seeded from the current ValuePropertyColor. On OK the value becomes a
 * new ValuePropertyColor with the chosen color; on cancel the original object is passed on.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ProgramRelayFBD
{
    public sealed class ColorEditor : DialogEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService)
            {
                using var colorDialog = new ColorDialog();
                // The value must be a ValuePropertyColor; any other type fails on this cast.
                colorDialog.Color = (System.Drawing.Color) ((ValuePropertyColor) value).Value;
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    value = new ValuePropertyColor(colorDialog.Color);
            }
            return base.EditValue(context, provider, value);
        }
    }
}
