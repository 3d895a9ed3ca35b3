// Stand-in for the settings views of the maker's plug-in libraries (AQteck.*): a tree node and a property grid over a model.
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace AQteck
{
    /// <summary>
    /// The view of a settings model: a node of the settings tree named after the model, with the host's context commands,
    /// and a property grid that edits the model's public properties in place.
    /// </summary>
    internal sealed class ModelNodeContainer : INodeContainer
    {
        private readonly IModelInfo _model;
        private readonly Func<string> _getText;
        private readonly TreeNodeEx _treeNode;
        private readonly PropertyGrid _grid;

        public ModelNodeContainer(IModelInfo model, IModuleHost host, Func<string> getText)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _getText = getText;
            _treeNode = new TreeNodeEx(this) { Text = getText() };
            _treeNode.ContextCommands.AddRange(host?.GetContextCommands(_treeNode) ?? Array.Empty<NCommand>());
            _grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = model, ToolbarVisible = false };
            _grid.PropertyValueChanged += (_, _) =>
            {
                _model.IsModified = true;
                UpdateTreeNodeText();
            };
        }

        public Control TopControl => null;

        public Control Content => _grid;

        public NTreeNode GetTreeNode() => _treeNode;

        public IModelInfo GetModelInfo() => _model;

        public void UpdateTreeNodeText() => _treeNode.Text = _getText();

        /// <summary>The grid writes each value into the model as it is edited, so there is nothing left to take.</summary>
        public void UpdateModelFromParameters(out string error)
        {
            error = null;
        }

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Dispose()
        {
            _grid.Dispose();
            _treeNode.Dispose();
        }
    }
}
