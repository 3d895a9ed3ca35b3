using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Asks for the name a macro is saved under; OK is enabled only while the name is not blank.
    /// </summary>
    public class SaveMacroForm : NForm
    {
        private readonly NTextBox _nameTextBox;

        public SaveMacroForm()
        {
            Text = Resources.Macroes;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(320, 96);

            var nameLabel = new Label { Text = Resources.String56, Left = 12, Top = 12, AutoSize = true };
            _nameTextBox = new NTextBox { Left = 12, Top = 32, Width = 296 };
            var okButton = new NButton { Text = Resources.Ok, DialogResult = DialogResult.OK, Left = 152, Top = 62, Enabled = false };
            var cancelButton = new NButton { Text = Resources.String383, DialogResult = DialogResult.Cancel, Left = 233, Top = 62 };
            _nameTextBox.TextChanged += (s, e) => okButton.Enabled = !string.IsNullOrWhiteSpace(_nameTextBox.Text);

            Controls.AddRange(new Control[] { nameLabel, _nameTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The entered name without leading and trailing spaces.
        /// </summary>
        public string MacroName => _nameTextBox.Text.Trim();
    }
}
