using System;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Lets the user choose the macro of the library that takes the place of a macro element; OK is possible once a macro
    /// is chosen, and a double click on one chooses it at once.
    /// </summary>
    internal sealed class MacroSelectionForm : Form
    {
        public MacroSelectionForm(MacroSelectionPresenter presenter)
        {
            if (presenter == null)
                throw new ArgumentNullException(nameof(presenter));

            Text = Resources.ReplaceMacroElement;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 320;
            Height = 420;

            var browser = new NLibraryBrowser { Dock = DockStyle.Fill };
            var ok = new Button { Text = Resources.Ok, DialogResult = DialogResult.OK, Enabled = false, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4) };
            buttons.Controls.Add(ok);
            Controls.Add(browser);
            Controls.Add(buttons);
            AcceptButton = ok;

            var group = presenter.OpenLibraryGroup(typeof(MyLibraryDocument), browser);
            group.View.SelectedIndexChanged += (_, _) =>
            {
                presenter.SelectedComponent = group.View.Selection.AnchorNode as NMaster;
                ok.Enabled = presenter.SelectedComponent != null;
            };
            group.View.DoubleClick += (_, _) =>
            {
                if (presenter.SelectedComponent == null)
                    return;
                DialogResult = DialogResult.OK;
            };
        }
    }
}
