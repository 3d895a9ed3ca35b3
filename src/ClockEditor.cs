using Nevron.UI.WinForm.Controls;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
    public class ClockEditor : UITypeEditor
    {
        public override object EditValue(
          ITypeDescriptorContext context,
          IServiceProvider provider,
          object value)
        {
            if (context != null && provider != null)
            {
                var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null)
                {
                    // The control gets the editor service through Tag so it can close the
                    // drop-down itself.
                    var settingClockControl = new SettingClockControl(value);

                    settingClockControl.Tag = service;
                    // Blocks until the drop-down closes. The control edits the value in place, so
                    // the same object is returned; its values are taken when the drop-down returns,
                    // since the control may not see its focus leave (Mono's drop-down).
                    service.DropDownControl(settingClockControl);
                    settingClockControl.OnLeave(settingClockControl, EventArgs.Empty);

                    // Raises the change by hand because the returned reference is unchanged and
                    // the grid would not see an edit.
                    if (value is IValueProperty property)
                        property.PerformValueChanged();
                }
            }
            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
                return UITypeEditorEditStyle.DropDown;

            return base.GetEditStyle(context);
        }
    }
}
