/*
 * Exposes the combo box's selection as text for data binding, matching items by their ToString
 * result and reporting changes through SelectedValueChanged.
 */
using System;
using System.ComponentModel;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    [DefaultBindingProperty("SelectedValue")]
    public class ValueBindingNComboBox : NComboBox
    {
        public string SelectedValue
        {
            // An empty string, not null, stands for no selection or a null item.
            get { return SelectedItem?.ToString() ?? ""; }
            // Setting selects the item whose text matches the value, or clears the selection when none does.
            set
            {
                foreach (object item in Items)
                {
                    if ((item?.ToString() ?? "") == value) { SelectedItem = item; return; }
                }
                SelectedIndex = -1;
            }
        }

        public event EventHandler SelectedValueChanged;

        public ValueBindingNComboBox()
        {
            SelectedIndexChanged += ValueBindingNComboBox_SelectedIndexChanged;            
        }

        private void ValueBindingNComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Forwards every index change with the original sender.
            SelectedValueChanged?.Invoke(sender, e);
        }
    }
}
