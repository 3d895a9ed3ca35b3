/*
 * A settings page that edits one value, the filter time, through InputFilterPresenter. Typing
 * writes the box's text straight into the presenter's ValueTime, and the host reaches the page
 * through its cached tree node. After a read from the device, UpdateModelFromParameters copies the
 * device parameter into the model, reloads the presenter and puts its text back in the box.
 * ValidateData and Commit are passed on to the presenter.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// The device settings page of the discrete inputs' filter time.
    /// </summary>
    internal sealed class InputFilterView : UserControl, INodeContainer, ICommitUserChanges
    {
        private readonly InputFilterPresenter _presenter;
        private readonly NTextBox _valueTimeBox;
        private TreeNodeEx _treeNode;

        public InputFilterView(InputFilterPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            var label = new Label { Text = Owen.ProgrammableRelay.Properties.Resources.String7 + ", ms", Left = 12, Top = 15, AutoSize = true };
            _valueTimeBox = new NTextBox { Left = 12, Top = 35, Width = 120, Text = presenter.ValueTime };
            // Every change of text reaches the presenter, including the text written by
            // UpdateModelFromParameters, because setting Text raises TextChanged as well.
            _valueTimeBox.TextChanged += (s, e) => _presenter.ValueTime = _valueTimeBox.Text;
            Controls.Add(label);
            Controls.Add(_valueTimeBox);
        }

        public Control TopControl => null;

        public Control Content => this;

        public NTreeNode GetTreeNode()
        {
            // The node is made on the first request and reused afterwards, so the host always gets
            // the same node for this page. Dispose frees it.
            return _treeNode ??= new TreeNodeEx(this) { Text = Owen.ProgrammableRelay.Properties.Resources.String7 };
        }

        public IModelInfo GetModelInfo()
        {
            return _presenter.Model;
        }

        /// <summary>
        /// The node text is a fixed resource, so there is nothing to refresh.
        /// </summary>
        public void UpdateTreeNodeText()
        {
        }

        /// <summary>
        /// The model takes the filter time the device answered, and the page shows it.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            // No failure is reported from this page, so error is always empty.
            error = string.Empty;
            // The order matters. The model takes the device's value first, Reload refreshes the
            // presenter from the model, and only then is the presenter's text copied into the box.
            _presenter.Model.ValueTime = _presenter.Model.DeviceParameter.Value;
            _presenter.Reload();
            _valueTimeBox.Text = _presenter.ValueTime;
        }

        public ValidationResult ValidateData()
        {
            return _presenter.Validate();
        }

        public void Commit()
        {
            _presenter.Commit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The node exists only if GetTreeNode was ever called, hence the null check.
                _treeNode?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
