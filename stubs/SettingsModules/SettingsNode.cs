// Stand-in for the maker's settings modules: the model and the tree node of a view of the device's settings.
using System.ComponentModel.Composition;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;

namespace SettingsModules
{
    /// <summary>A module whose model makes one view; the view is given the host that the settings pass to the model.</summary>
    public abstract class SettingsModule : IModule, IModelFactory
    {
        private IModuleHost _host;

        public void Initialize(IModuleHost host) => _host = host;

        public abstract string GetTypeName();

        public Image GetIcon() => null;

        public virtual IModelInfo CreateModel(DeviceInfo deviceInfo) => new SettingsModel(GetTypeName(), CreateContent);

        public INodeContainer CreateNodeContainer(IModelInfo model) => model.CreateNodeContainer(_host);

        /// <summary>The controls of the view, working against the host.</summary>
        protected abstract Control CreateContent(IModuleHost host);

        /// <summary>Runs an action of the view against the device; its error goes to the host's message.</summary>
        protected static async void Run(IModuleHost host, Func<Task> action, string done = null)
        {
            try
            {
                await action();
                if (done != null)
                    host.ShowMessage(done, MessageBoxButtons.OK, null);
            }
            catch (CryptographicException)
            {
                // The program refuses a wrong password with the exception alone, without a text: the view names it in the program's words.
                host.ShowMessage(ResourceText.Get("WrongPassword"), MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
            catch (Exception exception)
            {
                host.ShowErrorMessageWithDetails(exception.GetBaseException());
            }
        }

        /// <summary>Controls laid out top down.</summary>
        protected static Control Stack(params Control[] controls)
        {
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
            panel.Controls.AddRange(controls);
            return panel;
        }
    }

    /// <summary>A model of the settings whose view acts on the device at once: it has no children and no parameters to write.</summary>
    public class SettingsModel : IModelInfo
    {
        private readonly string _title;
        private readonly Func<IModuleHost, Control> _createContent;

        public SettingsModel(string title, Func<IModuleHost, Control> createContent)
        {
            _title = title;
            _createContent = createContent;
        }

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo { get; set; }

        public virtual IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        public virtual INodeContainer CreateNodeContainer(IModuleHost host) => new SettingsNode(this, _title, _createContent(host));

        public virtual IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();

        /// <summary>Checks the values entered in the view; the settings call it on leaving the view and on closing.</summary>
        public virtual ValidationResult Validate() => ValidationResult.Success;

        /// <summary>Takes the values read into the parameters that <see cref="GetDeviceParameters"/> gave last; an error's text or null.</summary>
        public virtual string UpdateFromParameters() => null;

        /// <summary>The view is left although <see cref="Validate"/> failed: what it did not keep is dropped.</summary>
        public virtual void Deactivate()
        {
        }
    }

    /// <summary>The node of a model in the settings tree, with the controls it shows.</summary>
    public sealed class SettingsNode : INodeContainer, IActivatedView
    {
        private readonly SettingsModel _model;
        private readonly TreeNodeEx _treeNode;

        public SettingsNode(SettingsModel model, string title, Control content)
        {
            _model = model;
            Content = content;
            _treeNode = new TreeNodeEx(this) { Text = title };
        }

        public Control TopControl => null;

        public Control Content { get; }

        public NTreeNode GetTreeNode() => _treeNode;

        public IModelInfo GetModelInfo() => _model;

        public void UpdateTreeNodeText()
        {
        }

        public void UpdateModelFromParameters(out string error) => error = _model.UpdateFromParameters();

        public ValidationResult ValidateData() => _model.Validate();

        public void OnActivatedView()
        {
        }

        public void OnDeactivatedView() => _model.Deactivate();

        public void Dispose() => Content.Dispose();
    }
}
