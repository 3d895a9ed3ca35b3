using System;
using System.Drawing;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Подтверждение создания нового макроса для прибора, описание которого передано.
    /// </summary>
    public sealed class FormCreateMacro : Form
    {
        public FormCreateMacro(DeviceDescription device)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));

            Text = Brand.Current.AppTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 120);

            var text = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(12),
                Text = Resources.String353 + ": " + device.Name
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancel.Location = new Point(ClientSize.Width - cancel.Width - 12, 8);
            ok.Location = new Point(cancel.Left - ok.Width - 8, 8);
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = ClientSize.Width };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(text);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
