// Stand-in for the maker's plug-in modules of a relay's inputs and outputs: each pin's model (its comment), its properties and its settings page.
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

namespace RelayModules
{
    /// <summary>A module of one kind of pin: it makes the pins' models, reads them back and gives their properties and pages.</summary>
    public abstract class PinModule : IInputOutputModule, IInOutModelFactory, IModelDeserializable<IModelInfo>
    {
        public abstract string GroupName { get; }

        public void Initialize(IModuleHost host)
        {
        }

        public IModelInfo CreateModel(IInputOutputDescription description) => new PinModel { Comment = description.Description };

        public IModelInfo Deserialize(string data) => new PinModel { Comment = data };

        public IDynamicElementProperties CreateElementProperties(IExportMetadata element, IModelInfo model) => new PinProperties((PinModel)model);

        public INodeContainer CreateNodeContainer(IModelInfo model) => model.CreateNodeContainer(null);
    }

    [Export(typeof(IInputOutputModule))]
    [ExportMetadata("ModuleName", "DiscreteInput"), ExportMetadata("Company", "Relay"), ExportMetadata("Company_old", "Relay")]
    public sealed class DiscreteInputModule : PinModule
    {
        public override string GroupName => "Discrete inputs";
    }

    [Export(typeof(IInputOutputModule))]
    [ExportMetadata("ModuleName", "AnalogInput"), ExportMetadata("Company", "Relay"), ExportMetadata("Company_old", "Relay")]
    public sealed class AnalogInputModule : PinModule
    {
        public override string GroupName => "Analog inputs";
    }

    [Export(typeof(IInputOutputModule))]
    [ExportMetadata("ModuleName", "DiscreteOutput"), ExportMetadata("Company", "Relay"), ExportMetadata("Company_old", "Relay")]
    public sealed class DiscreteOutputModule : PinModule
    {
        public override string GroupName => "Discrete outputs";
    }

    [Export(typeof(IInputOutputModule))]
    [ExportMetadata("ModuleName", "AnalogOutput"), ExportMetadata("Company", "Relay"), ExportMetadata("Company_old", "Relay")]
    public sealed class AnalogOutputModule : PinModule
    {
        public override string GroupName => "Analog outputs";
    }

    /// <summary>A pin's settings: its comment. It writes nothing to the device.</summary>
    public sealed class PinModel : IModelInfo
    {
        public string Comment { get; set; }

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo => null;

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        public INodeContainer CreateNodeContainer(IModuleHost host) => new PinPage(this);

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();
    }

    /// <summary>The properties of a pin's element, as its property grid shows them; saved as the comment's text.</summary>
    public sealed class PinProperties : IDynamicElementProperties, IModelSerializable, ICopyable
    {
        private readonly PinModel _model;

        public PinProperties(PinModel model)
        {
            _model = model;
        }

        [Browsable(false)]
        public IModelInfo Model => _model;

        public string Comment
        {
            get => _model.Comment;
            set
            {
                _model.Comment = value;
                _model.IsModified = true;
            }
        }

        public IEnumerable<IParameterModel> GetParameterModels() => Enumerable.Empty<IParameterModel>();

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => _model.GetDeviceParameters(parameterFactory);

        public void OnDeserialized(IExportMetadata element)
        {
        }

        public string Serialize() => _model.Comment ?? string.Empty;

        public void CopyTo(object target)
        {
            if (target is PinProperties properties)
                properties.Comment = Comment;
        }
    }

    /// <summary>The settings page of a pin: its comment.</summary>
    public sealed class PinPage : UserControl, INodeContainer, ICommitUserChanges
    {
        private readonly PinModel _model;
        private readonly TextBox _commentBox;
        private TreeNodeEx _treeNode;

        public PinPage(PinModel model)
        {
            _model = model;
            _commentBox = new TextBox { Left = 12, Top = 35, Width = 240, Text = model.Comment };
            Controls.Add(new Label { Text = "Comment", Left = 12, Top = 15, AutoSize = true });
            Controls.Add(_commentBox);
        }

        public Control TopControl => null;

        public Control Content => this;

        public NTreeNode GetTreeNode() => _treeNode ??= new TreeNodeEx(this);

        public IModelInfo GetModelInfo() => _model;

        public void UpdateTreeNodeText()
        {
        }

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
            _commentBox.Text = _model.Comment;
        }

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Commit()
        {
            if (_commentBox.Text != (_model.Comment ?? string.Empty))
            {
                _model.Comment = _commentBox.Text;
                _model.IsModified = true;
            }
        }
    }
}
