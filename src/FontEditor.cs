using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD
{
    public class FontEditor : UITypeEditor
    {
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="provider" /> parameter or the <paramref name="value" /> parameter is null.</exception>
        /// <exception cref="T:System.ArgumentException">The value of the <paramref name="value" /> parameter is not valid for the <see cref="P:System.ComponentModel.PropertyDescriptor.PropertyType" /> of this <see cref="T:System.ComponentModel.TypeConverter" />.</exception>
        public override object EditValue(
          ITypeDescriptorContext context,
          IServiceProvider provider,
          object value)
        {
            if (context != null && provider != null &&
                provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService)
            {
                // Expects a ValuePropertyFont whose Value is a FontValue; anything else throws a
                // cast exception.
                var fontValue = (FontValue)((ValuePropertyFont)value).Value;
                using var fontDialog = new FontDialog();
                // A temporary font seeds the dialog and is disposed on return. The result is
                // copied into a new FontValue before that happens.
                using var font = new Font(fontValue.Name, fontValue.Size, fontValue.Style);

                fontDialog.Font = font;
                if (fontDialog.ShowDialog() == DialogResult.OK)
                    value = new ValuePropertyFont(ProgramRelayFBD.DomainLayer.ValueObjects.FontValue.FromFont(fontDialog.Font));
            }
            return base.EditValue(context, provider, value);
        }

        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="context" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="context" /> does not contain the property descriptor.</exception>
        public override UITypeEditorEditStyle GetEditStyle(
          ITypeDescriptorContext context)
        {
            // A null context falls back to the base style, so the dialog button is shown only
            // inside a grid.
            if (context != null)
                return UITypeEditorEditStyle.Modal;

            return base.GetEditStyle(context);
        }
    }
}
