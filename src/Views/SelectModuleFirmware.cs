/*
 * A page with one drop-down list of the view model's items, each shown through GetText. Picking an
 * entry calls Select with that item, and the view model can name an item to show selected at the
 * start.
 */
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Page of the firmware dialog where the extension module to be given firmware is chosen.
    /// </summary>
    public sealed class SelectModuleFirmware : UserControl
    {
        public SelectModuleFirmware(SelectModuleFirmwareViewModel viewModel)
        {
            var label = new Label { Text = Resources.SelectModuleFirmware_Device, Dock = DockStyle.Top, AutoSize = true };
            var comboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            comboBox.Items.AddRange(viewModel.Items.Select(viewModel.GetText).ToArray<object>());
            // The preselection is made before the handler is attached, so it does not call Select.
            // An InitialItem that is not in Items gives an index of -1, which leaves nothing
            // selected.
            if (viewModel.InitialItem != null)
                comboBox.SelectedIndex = viewModel.Items.ToList().IndexOf(viewModel.InitialItem);
            comboBox.SelectedIndexChanged += (sender, args) => viewModel.Select(viewModel.Items[comboBox.SelectedIndex]);
            Controls.Add(comboBox);
            Controls.Add(label);
        }
    }
}
