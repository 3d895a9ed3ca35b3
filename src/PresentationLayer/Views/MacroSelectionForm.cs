/*
 * Lets the user pick a macro template in a library browser and reports it to the presenter only
 * when the dialog closes with OK. The presenter opens the library group into the browser; the form
 * owns that group and disposes it with itself. OK is enabled only while the selection holds a
 * master, and double-clicking a master also closes the dialog with OK. The selection is read in
 * OnFormClosing, before the form and its group go away.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Окно выбора шаблона макроса из библиотеки макросов проекта. Выбранный шаблон передаётся представителю, когда окно
    /// закрывается кнопкой «OK».
    /// </summary>
    public class MacroSelectionForm : Form
    {
        private readonly MacroSelectionPresenter _presenter;
        private readonly NLibraryGroup _group;
        private readonly Button _okButton;

        public MacroSelectionForm(MacroSelectionPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            Text = Properties.Resources.String4;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(320, 400);

            var browser = new NLibraryBrowser { Dock = DockStyle.Fill };
            // Starts disabled because nothing is selected when the dialog opens.
            _okButton = new Button { Text = Properties.Resources.Ok, DialogResult = DialogResult.OK, Enabled = false };
            var cancelButton = new Button { Text = Properties.Resources.String383, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(_okButton);
            Controls.Add(browser);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = cancelButton;

            // Opened after the browser exists, since the group is shown in it; the handlers below
            // need _group.View, so they are attached only after this call.
            _group = presenter.OpenLibraryGroup(typeof(MyLibraryDocument), browser);
            // Re-evaluated on every selection change, so selecting only nodes that are not masters
            // disables OK again.
            _group.View.SelectedIndexChanged += (_, _) => _okButton.Enabled = GetSelectedMaster() != null;
            _group.View.DoubleClick += (_, _) =>
            {
                // A double click on empty space or on a node that is not a master does nothing.
                if (GetSelectedMaster() == null) return;
                DialogResult = DialogResult.OK;
            };
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancel, Escape or the close box leave SelectedComponent as it was.
            if (DialogResult == DialogResult.OK)
            {
                _presenter.SelectedComponent = GetSelectedMaster();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _group.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the first master among the selected nodes, or null when none is selected.
        /// </summary>
        private NMaster GetSelectedMaster() => _group.View.Selection.Nodes.OfType<NMaster>().FirstOrDefault();
    }
}
