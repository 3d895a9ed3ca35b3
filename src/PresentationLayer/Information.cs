/*
 * Shows a fixed-size dialog with the device's picture on the left, the information lines read from
 * the device filling the rest, and a button row at the bottom. The presenter supplies the picture
 * at construction. The lines are read only once the window is shown, under a wait cursor, and are
 * then joined one per line into the label. Export stays disabled until that read returns lines and
 * the presenter allows export; clicking it hands this form to the presenter's ExportToProject.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Окно "Информация об устройстве": изображение прибора, прочитанные из него сведения и выгрузка их в проект.
    /// </summary>
    internal sealed class Information : Form
    {
        private readonly InformationPresenter _presenter;
        private readonly NRichTextLabel _lines;
        private readonly Button _export;

        public Information(InformationPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            Text = Resources.Information;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 320);

            var picture = new PictureBox
            {
                Dock = DockStyle.Left,
                Width = 140,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = presenter.Image
            };
            // The device's lines carry the rich-text markup of the suite's label (colours, bold headings).
            _lines = new NRichTextLabel { Dock = DockStyle.Fill, AutoSize = false };
            // Keeps the text at the top left of the label, whatever the number of lines read.
            _lines.Item.ContentAlign = ContentAlignment.TopLeft;
            _export = new Button
            {
                Text = Resources.Export,
                AutoSize = true,
                Enabled = false,
                Anchor = AnchorStyles.Left | AnchorStyles.Bottom,
                Location = new Point(12, 8)
            };
            // The form itself is passed to the presenter, just as it is to ReadInformationAsync
            // below.
            _export.Click += (sender, e) => _presenter.ExportToProject(this);
            new ToolTip().SetToolTip(_export, Resources.ExportDeviceSettingsToProject);
            var close = new Button
            {
                Text = "OK",
                DialogResult = DialogResult.OK,
                Anchor = AnchorStyles.Right | AnchorStyles.Bottom
            };
            // Placed 12 pixels in from the right edge, using the client width set above; the right
            // anchor keeps it there if the panel widens.
            close.Location = new Point(ClientSize.Width - close.Width - 12, 8);
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = ClientSize.Width };
            buttons.Controls.Add(_export);
            buttons.Controls.Add(close);

            // Docking runs in the reverse order of adding: the button panel takes the bottom
            // first, the picture takes the left, and the label fills what remains.
            Controls.Add(_lines);
            Controls.Add(picture);
            Controls.Add(buttons);
            AcceptButton = close;
            CancelButton = close;
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            IReadOnlyList<string> lines;
            using (new WaitCursor(this))
                lines = await _presenter.ReadInformationAsync(this);
            _lines.Item.Text = string.Join(Environment.NewLine, lines);
            // An empty read leaves Export disabled even when the presenter allows export.
            _export.Enabled = _presenter.IsExportEnabled && lines.Count > 0;
        }
    }
}
