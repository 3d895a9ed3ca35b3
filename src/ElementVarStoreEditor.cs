/*
 * Shows a drop-down list of diagram elements in the property grid and writes the chosen one back.
 * EditValue fills a sorted list from the overridable GetElements, opens it through the editor
 * service and blocks until it closes. The mouse handlers make hovering highlight an item and
 * clicking close the list, so the item still selected at close is the result. Subclasses only
 * replace the element source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{

    class ElementVarStoreEditor : UITypeEditor
    {
        /// <summary>
        /// Upper limit, in pixels, on the list height.
        /// </summary>
        private const int MaxHeight = 200;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service != null)
            {
                var listBox = new NListBox();
                listBox.Border.Style = Nevron.UI.BorderStyle3D.FixedSingle;
                listBox.Sorted = true;
                listBox.ColumnOnLeft = false;
                // The click handler reads the editor service back from Tag in order to close the
                // drop-down.
                listBox.Tag = service;

                foreach (var item in GetElements(context))
                    listBox.Items.Add(item);

                // Width fits the widest entry; height follows the item count up to MaxHeight.
                listBox.Size = new Size(listBox.PreferredSize.Width, Math.Min(MaxHeight, listBox.PreferredSize.Height));
                listBox.MouseClick += box_MouseClick;
                listBox.MouseMove += box_MouseMove;
                listBox.MouseLeave += box_MouseLeave;
                // Blocks until CloseDropDown is called or the drop-down is dismissed.
                service.DropDownControl(listBox);

                listBox.MouseClick -= box_MouseClick;
                listBox.MouseMove -= box_MouseMove;
                listBox.MouseLeave -= box_MouseLeave;
                // A null selection leaves the value unchanged, for example after the pointer left
                // the list. An IValueProperty is updated in place, and the same object is returned
                // through the base call. Any other value is replaced by the selected tag.
                if (listBox.SelectedItem != null)
                {
                    if (value is IValueProperty valueProperty)
                        valueProperty.Value = listBox.SelectedItemTag;
                    else
                        return listBox.SelectedItemTag;
                }
            }

            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// Clears the hover highlight when the pointer leaves, so closing without a click selects
        /// nothing.
        /// </summary>
        private static void box_MouseLeave(object sender, EventArgs e)
        {
            ((ListBox)sender).SelectedItem = null;
        }

        private static void box_MouseMove(object sender, MouseEventArgs e)
        {
            var listBox = (ListBox) sender;
            // IndexFromPoint returns -1 over empty space below the last item; such moves keep the
            // current highlight.
            int index = listBox.IndexFromPoint(e.Location);
            if (index >= 0 && listBox.SelectedIndex != index)
                listBox.SelectedIndex = index;
        }

        private static void box_MouseClick(object sender, MouseEventArgs e)
        {
            var listBox = (ListBox)sender;
            var service = ((IWindowsFormsEditorService) ((Control) sender).Tag);
            // Detached before closing, so a pointer leave raised while the drop-down closes cannot
            // clear the clicked item.
            listBox.MouseLeave -= box_MouseLeave;
            service.CloseDropDown();
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null)
                return base.GetEditStyle(context);

            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Default source: ElementVarSTORE shapes on the active layer of the current drawing that
        /// have a non-empty text form. Yields nothing when no drawing is active.
        /// </summary>
        protected virtual IEnumerable GetElements(ITypeDescriptorContext context)
        {
            var form = Program.MainForm;
            var document = form.GetActiveDocument<Nevron.Diagram.NDrawingDocument>();
            if (document != null)
            {
                var children = document.ActiveLayer.Children(new Nevron.Filters.NInstanceOfTypeFilter(typeof(ElementVarSTORE)));
                foreach (ElementVarSTORE elementVarStore in children)
                {
                    if (!string.IsNullOrEmpty(elementVarStore.ToString()))
                        yield return elementVarStore;
                }
            }
        }
    }
}
