/*
 * A page with one drop-down list filled from the view model's items, each shown through GetText.
 * Picking an entry calls Select with the item at the same index, together with the main device.
 */
using System.Linq;
using System.Windows.Forms;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Page of the firmware dialog where the device to be given firmware is chosen.
    /// </summary>
    public sealed class SelectDeviceFirmware : UserControl
    {
        public SelectDeviceFirmware(SelectDeviceFirmwareViewModel viewModel, Device mainDevice)
        {
            var label = new Label { Text = Resources.SelectDeviceFirmware_Device, Dock = DockStyle.Top, AutoSize = true };
            var comboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            comboBox.Items.AddRange(viewModel.Items.Select(viewModel.GetText).ToArray<object>());
            // The list starts with nothing selected, so Select runs only once the user picks an
            // entry. The index maps back into Items because the entries were added in the same
            // order.
            comboBox.SelectedIndexChanged += (sender, args) => viewModel.Select(viewModel.Items[comboBox.SelectedIndex], mainDevice);
            Controls.Add(comboBox);
            Controls.Add(label);
        }
    }
}
