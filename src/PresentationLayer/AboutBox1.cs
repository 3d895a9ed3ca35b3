using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Окно "О программе": название, версия и авторские права из сведений о сборке.
    /// </summary>
    public sealed class AboutBox1 : Form
    {
        public AboutBox1()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var title = Brand.Current.AppTitle;
            var copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            var description = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;

            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 170);

            var text = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(12),
                Text = string.Join(Environment.NewLine, new[] { title, assembly.GetName().Version?.ToString(), copyright, description })
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = ClientSize.Width };
            ok.Location = new Point(ClientSize.Width - ok.Width - 12, 8);
            buttons.Controls.Add(ok);
            Controls.Add(text);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
