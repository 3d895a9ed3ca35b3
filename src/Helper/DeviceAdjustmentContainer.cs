using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Placeholder tree node for device settings: no controls, no commands, no model info, and
    /// always valid.
    /// </summary>
    internal sealed class DeviceAdjustmentContainer : INodeContainer
    {
        public Control TopControl => null;

        public Control Content => null;

        private readonly TreeNodeEx _treeNode;
        private bool _disposed;

        public DeviceAdjustmentContainer()
        {
            _treeNode = new TreeNodeEx(
                this,
                new NCommand[] { })
            {
                Text = Owen.ExternalInterfaces.Properties.Resources.Device
            };
        }

        /// <summary>
        /// The node text is a fixed resource, so there is nothing to refresh.
        /// </summary>
        public void UpdateTreeNodeText()
        {
            return;
        }

        /// <summary>
        /// The node only groups the device's settings and has no model, so there is nothing to take.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        public IModelInfo GetModelInfo()
        {
            return null;
        }

        /// <summary>
        /// The container has no model and no editors, so there is nothing to take.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            error = null;
        }

        public ValidationResult ValidateData()
        {
            return ValidationResult.Success;
        }

        /// <summary>
        /// Repeated calls are ignored after the first one.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }          
            _treeNode.Dispose();
            _disposed = true;
        }
    }
}
