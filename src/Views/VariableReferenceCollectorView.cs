/*
 * A panel that shows the presenter's text above a list of reference descriptors, with an OK button
 * and, when editing is allowed, a Reset button below. The list is rebuilt from the presenter's
 * References at construction and on every ReferencesChanged, so a reset made through the presenter
 * shows once that event is raised. OK asks the presenter to close, and Dispose unhooks the view
 * from the presenter's event.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Lists where a variable is referenced; with editing allowed, the selected reference can be
    /// reset.
    /// </summary>
    internal sealed class VariableReferenceCollectorView : UserControl
    {
        private readonly VariableReferenceCollectorPresenter _presenter;
        private readonly ListBox _referencesList;

        public VariableReferenceCollectorView(VariableReferenceCollectorPresenter presenter, bool allowEdit)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            var textLabel = new Label { Text = presenter.DisplayedText, Dock = DockStyle.Top, AutoSize = false, Height = 40, Padding = new Padding(4) };
            _referencesList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, HorizontalScrollbar = true, FormattingEnabled = true };
            // A reference reads as where it stands (its path), not as its own debugging text.
            _referencesList.Format += (s, e) => e.Value = ((BaseReferenceToVariableDescriptor)e.ListItem).GetPath();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            var closeButton = new NButton { Text = Properties.Resources.Ok };
            closeButton.Click += (s, e) => _presenter.Close();
            buttons.Controls.Add(closeButton);
            // Reset starts disabled and is enabled only while the list has a selected item, so its
            // click passes the descriptor the user chose to ResetReference.
            if (allowEdit)
            {
                var resetButton = new NButton { Text = "Reset", Enabled = false };
                resetButton.Click += (s, e) => _presenter.ResetReference((BaseReferenceToVariableDescriptor)_referencesList.SelectedItem);
                _referencesList.SelectedIndexChanged += (s, e) => resetButton.Enabled = _referencesList.SelectedItem != null;
                buttons.Controls.Add(resetButton);
            }

            // The Fill list is added first, so the bottom buttons and the top label are docked
            // before it, and the list takes the space left between them.
            Controls.Add(_referencesList);
            Controls.Add(buttons);
            Controls.Add(textLabel);
            Height = 300;

            _presenter.ReferencesChanged += OnReferencesChanged;
            FillReferences();
        }

        private void OnReferencesChanged(object sender, EventArgs e) => FillReferences();

        private void FillReferences()
        {
            // BeginUpdate and EndUpdate stop the list from redrawing after each added item. The
            // list is cleared and rebuilt whole, so any selection is lost on each refill.
            _referencesList.BeginUpdate();
            _referencesList.Items.Clear();
            foreach (var reference in _presenter.References)
            {
                _referencesList.Items.Add(reference);
            }
            _referencesList.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooking stops a later ReferencesChanged from refilling the list of a disposed
                // view, and it drops the presenter's reference to this view.
                _presenter.ReferencesChanged -= OnReferencesChanged;
            }
            base.Dispose(disposing);
        }
    }
}
