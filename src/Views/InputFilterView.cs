using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// The page of the device settings where the time of the input filter is set.
    /// </summary>
    internal sealed class InputFilterView : UserControl, INodeContainer
    {
        private readonly InputFilterPresenter _presenter;
        private readonly TextBox _valueTimeTextBox;
        private TreeNodeEx _treeNode;

        public InputFilterView(InputFilterPresenter presenter)
        {
            _presenter = presenter;
            Dock = DockStyle.Fill;
            _valueTimeTextBox = new TextBox { Dock = DockStyle.Top, Text = presenter.ValueTime };
            _valueTimeTextBox.TextChanged += (_, _) => _presenter.ValueTime = _valueTimeTextBox.Text;
            Controls.Add(_valueTimeTextBox);
            Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = presenter.Caption });
        }

        public Control TopControl => null;

        public Control Content => this;

        public NTreeNode GetTreeNode() => _treeNode ??= new TreeNodeEx(this) { Text = _presenter.Caption };

        public IModelInfo GetModelInfo() => _presenter.Model;

        public void UpdateTreeNodeText()
        {
        }

        public void UpdateModelFromParameters(out string error) => _presenter.UpdateModel(out error);

        public ValidationResult ValidateData() => _presenter.Validate();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _treeNode?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
