using System.Drawing;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer;

/// <summary>
/// Placeholder shown where a page has nothing to set: a centred text on an empty page.
/// </summary>
public sealed class NotSettingsView : UserControl
{
    public NotSettingsView() : this(Resources.NoSettings)
    {
    }

    public NotSettingsView(string text)
    {
        Controls.Add(new Label
        {
            Text = text,
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter,
            ForeColor = SystemColors.GrayText
        });
    }
}
