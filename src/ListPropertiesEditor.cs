/*
 * A drop-down editor for the parent element's list of display-name properties, edited in a
 * ListPropertiesControl. The value itself is passed on unchanged. After the drop-down closes,
 * changes are detected through each item's IsModified flag.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using static ProgramRelayFBD.Element;

namespace ProgramRelayFBD
{
    public class ListPropertiesEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null &&
                provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService windowsFormsEditorService &&
                context.Instance is PropertyElement propertyElement)
            {
                var items = propertyElement.ListDisplayNameProperties;
                var control = new ListPropertiesControl(items)
                {
                    Tag = windowsFormsEditorService
                };
                // Blocks until the drop-down closes; the items are inspected only after that.
                windowsFormsEditorService.DropDownControl(control);

                // If any item reports a change, the form view is found by walking up the parents
                // of the drawing's main view. With no drawing, main view or form view, no change
                // notification is sent.
                if (items.Any(item => item.IsModified))
                {
                    var view = (propertyElement.ParentElement.Drawing?.GetMainView()?.GetParents() ?? Enumerable.Empty<Control>())
                        .OfType<IFormView>()
                        .FirstOrDefault();
                    if (view != null)
                        propertyElement.OnPropertyChanged(view);
                }
            }

            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null)
                return base.GetEditStyle(context);

            return UITypeEditorEditStyle.DropDown;
        }
    }
}
