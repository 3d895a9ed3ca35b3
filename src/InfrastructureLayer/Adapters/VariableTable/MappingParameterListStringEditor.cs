/*
 * Drop-down editor for a view model's enum values. It opens ListStringEditorView over the current
 * list, writes the edited rows back to the view model, and makes the owning property grid redraw.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ProgramRelayFBD.ApplicationLayer.Services;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    internal sealed class MappingParameterListStringEditor : UITypeEditor
    {
        private readonly ExtensionPanelPresenter _extensionPanelPresenter;

        public MappingParameterListStringEditor(ExtensionPanelPresenter presenter)
        {
            _extensionPanelPresenter = presenter;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A missing editor service or a context instance that is not a
            // MappingParameterViewModel throws InvalidOperationException.
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService ?? throw new InvalidOperationException();
            var mappingParameterVM = context?.Instance as MappingParameterViewModel ?? throw new InvalidOperationException();
            var validateTextMock = (IValidateTextByCodePageService)_extensionPanelPresenter.GetService(typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();
            using (var control = new ListStringEditorView(new ListStringEditorPresenter(mappingParameterVM.EnumValues, validateTextMock)))
            {
                // DropDownControl blocks until the drop-down closes, so the rows read next are the
                // final edits. Non-empty rows become (ushort, string) pairs that replace
                // EnumValues, and the control is disposed afterwards.
                service.DropDownControl(control);
                mappingParameterVM.EnumValues = control.GetData().Cast<ListStringItemViewModel>().Select(lsivm => (ushort.Parse(lsivm.Number), lsivm.Value)).ToList();
                RefreshPropertyGrid(context);
                return mappingParameterVM.EnumValues;
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

        private static void RefreshPropertyGrid(ITypeDescriptorContext context)
        {
            // Reads a public OwnerGrid property by reflection from the context's runtime type; a
            // context without it, or whose value is not a PropertyGrid, throws
            // InvalidOperationException.
            var ownerGridPropertyInfo = context.GetType().GetProperty("OwnerGrid", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance) ?? throw new InvalidOperationException();
            var grid = ownerGridPropertyInfo.GetValue(context) as PropertyGrid ?? throw new InvalidOperationException();
            grid.Refresh();
        }
    }
}
