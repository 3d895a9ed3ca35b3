// Stand-in for the maker's settings modules: the device's containers of parameters.
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Forms;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;

namespace SettingsModules
{
    /// <summary>
    /// The containers of the device's family (the descriptor files the host names), a node each, whose parameters (the
    /// DESCRIPTOR items with an id) are edited in a grid; a changed value is kept by the host as a change of its container.
    /// </summary>
    [Export(typeof(IModule))]
    [ExportMetadata("ModuleName", "ContainerParametersView")]
    [ExportMetadata("Company", "")]
    [ExportMetadata("Company_old", "")]
    public sealed class ContainerParametersView : SettingsModule
    {
        private const string ValueProperty = "DEFAULT";

        public override string GetTypeName() => "Parameters";

        public override IModelInfo CreateModel(DeviceInfo deviceInfo) =>
            new ContainersModel(GetTypeName(), ((DeviceInstanceInfo)deviceInfo).DeviceInstanceUId);

        protected override Control CreateContent(IModuleHost host) => throw new NotSupportedException();

        /// <summary>The root: a child a container file of the device.</summary>
        private sealed class ContainersModel : SettingsModel
        {
            private readonly Guid _deviceInstanceUId;
            private List<IModelInfo> _children;

            public ContainersModel(string title, Guid deviceInstanceUId)
                : base(title, _ => new Label { Text = "The device's containers of parameters.", AutoSize = true })
            {
                _deviceInstanceUId = deviceInstanceUId;
            }

            public override IList<IModelInfo> GetModelChildren() => _children ??= new List<IModelInfo>();

            /// <summary>The children come from the host, which the settings give the root's view first.</summary>
            public override INodeContainer CreateNodeContainer(IModuleHost host)
            {
                var parametersHost = (IParametersContainerModuleHost)host;
                var stored = parametersHost.LoadStoreModels(_deviceInstanceUId).OfType<IContainerModel>().ToList();
                _children = parametersHost.GetSupportedContainerDescriptorFileNames(_deviceInstanceUId).Where(File.Exists)
                    .Select(file => (IModelInfo)new ContainerModel(this, file, _deviceInstanceUId, stored))
                    .ToList();
                return base.CreateNodeContainer(host);
            }
        }

        /// <summary>A container, its parameters and the values changed in it.</summary>
        private sealed class ContainerModel : SettingsModel, IContainerModel
        {
            private readonly List<DescriptionItem> _descriptors;
            private readonly Guid _deviceInstanceUId;
            private readonly List<DescriptionNodeValue> _values;

            public ContainerModel(IModelInfo parent, string fileName, Guid deviceInstanceUId, IEnumerable<IContainerModel> stored)
                : base(null, null)
            {
                List<DescriptionItem> items;
                using (var stream = File.OpenRead(fileName))
                    items = DescriptionItemSerializer.Deserialize(stream);
                ParentModelInfo = parent;
                ContainerName = items.GetContainerName();
                _deviceInstanceUId = deviceInstanceUId;
                _descriptors = items.GetItemWithChildren().GetNodes("DESCRIPTOR").Where(item => item.GetPropertyValue("M0x0d") != null).ToList();
                _values = stored.Where(item => item.ContainerName == ContainerName).SelectMany(item => item.GetValues()).ToList();
            }

            public string ContainerName { get; }

            public IEnumerable<DescriptionNodeValue> GetValues() => _values;

            public IContainerModel ConcatenateNodeValues(DescriptionNodeValue descriptionNodeValue)
            {
                _values.RemoveAll(item => item.ParameterId == descriptionNodeValue.ParameterId && item.PropertyName == descriptionNodeValue.PropertyName);
                _values.Add(descriptionNodeValue);
                return this;
            }

            public override INodeContainer CreateNodeContainer(IModuleHost host) => new SettingsNode(this, ContainerName, CreateGrid((IParametersContainerModuleHost)host));

            private Control CreateGrid(IParametersContainerModuleHost host)
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
                grid.Columns.Add("Parameter", "Parameter");
                grid.Columns.Add("Id", "Id");
                grid.Columns.Add("Value", "Value");
                grid.Columns[0].ReadOnly = grid.Columns[1].ReadOnly = true;
                foreach (var descriptor in _descriptors)
                {
                    var section = new DescriptorSection(descriptor);
                    var id = section.GetUniqueId();
                    var value = _values.LastOrDefault(item => item.ParameterId == id && item.PropertyName == ValueProperty)?.Value ?? section.GetDefaultValue();
                    grid.Rows.Add(section.GetCurrentCultureDisplayName() ?? section.Name, id, value);
                }

                grid.CellEndEdit += (_, e) =>
                {
                    var row = grid.Rows[e.RowIndex];
                    ConcatenateNodeValues(new DescriptionNodeValue((int)row.Cells[1].Value, ValueProperty, Convert.ToString(row.Cells[2].Value)));
                    IsModified = true;
                    host.SaveContainerStoreModels(ParentModelInfo.GetModelChildren().Where(item => item.IsModified), _deviceInstanceUId);
                };
                return grid;
            }
        }
    }
}
