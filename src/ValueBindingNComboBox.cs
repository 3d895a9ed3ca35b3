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
            // Never null; with no selection it returns an empty string.
            get { return SelectedItem?.ToString() ?? ""; }
            // Setting writes the edit text, not the selection, so the getter can return something
            // other than the value just set.
            set { SelectedText = value; }
        }

        public event EventHandler SelectedValueChanged;

        public ValueBindingNComboBox()
        {
            SelectedIndexChanged += ValueBindingNComboBox_SelectedIndexChanged;            
        }

        private void ValueBindingNComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Relays the original sender and args, so handlers see the combo box and the
            // index-change arguments.
            SelectedValueChanged?.Invoke(sender, e);
        }
    }
}
