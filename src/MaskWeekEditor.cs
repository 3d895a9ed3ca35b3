using Nevron.UI.WinForm.Controls;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
    public class MaskWeekEditor : System.Drawing.Design.UITypeEditor
    {
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="provider" /> parameter or the <paramref name="value" /> parameter is null.</exception>
        /// <exception cref="T:System.ArgumentException">The value of the <paramref name="value" /> parameter is not valid for the <see cref="P:System.ComponentModel.PropertyDescriptor.PropertyType" /> of this <see cref="T:System.ComponentModel.TypeConverter" />.</exception>
        public override object EditValue(
          ITypeDescriptorContext context,
          IServiceProvider provider,
          object value)
        {
            // Without a context or the editor service the value is returned untouched.
            if (context != null && provider != null)
            {
                var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null)
                {
                    // The mask control edits the value object in place and closes the drop-down
                    // through the service in Tag. No change notification is raised here, unlike
                    // the clock editor.
                    var settingMaskControl = new SettingMaskControl(value);
                    settingMaskControl.Tag = service;
                    service.DropDownControl(settingMaskControl);
                }
            }
            return base.EditValue(context, provider, value);
        }

        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="context" /> is null.</exception>
        /// <exception cref="T:System.ArgumentException"><paramref name="context" /> does not contain the property descriptor.</exception>
        public override UITypeEditorEditStyle GetEditStyle(
          ITypeDescriptorContext context)
        {
            // A null context falls back to the base style, so no drop-down arrow is shown.
            if (context != null)
                return UITypeEditorEditStyle.DropDown;
            
            return base.GetEditStyle(context);
        }
    }
}
