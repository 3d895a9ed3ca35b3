// Stand-in for the maker's settings modules: the device's containers of parameters.
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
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
    /// DESCRIPTOR items with an id) are edited in a grid; a changed value within the descriptor's MIN and MAX is kept by the
    /// host as a change of its container. The parameters that a NODE gives a PROPERTY are read from the device: each as the
    /// container's name with the parameter's id as its index, in the type of its PROPERTY.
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
            private readonly Dictionary<int, Type> _types = new();
            private readonly Guid _deviceInstanceUId;
            private readonly List<DescriptionNodeValue> _values;
            private IParametersContainerModuleHost _host;
            private DataGridView _grid;
            private List<IParameter> _parameters = new();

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
                var catalogs = new ParametersCatalogFactory(items.GetNodes("PROPERTIES"), items.GetNodes("DESCRIPTORS"), Enumerable.Empty<DescriptionItem>(), 0, null)
                    .CreateCatalogWithParameters(items.GetNodes("NODE_KAT"), new StringConverter(), new AutoParamSettings(0, 0));
                foreach (var parameter in Parameters(catalogs))
                    _types[parameter.UniqueId] = parameter.ValueType.Type;
            }

            private static IEnumerable<Parameter> Parameters(IEnumerable<ParametersCatalog> catalogs) =>
                catalogs.SelectMany(item => item.GetParameters().Concat(Parameters(item.GetNestedCatalogs())));

            public string ContainerName { get; }

            public IEnumerable<DescriptionNodeValue> GetValues() => _values;

            public IContainerModel ConcatenateNodeValues(DescriptionNodeValue descriptionNodeValue)
            {
                _values.RemoveAll(item => item.ParameterId == descriptionNodeValue.ParameterId && item.PropertyName == descriptionNodeValue.PropertyName);
                _values.Add(descriptionNodeValue);
                return this;
            }

            public override INodeContainer CreateNodeContainer(IModuleHost host) => new SettingsNode(this, ContainerName, CreateGrid((IParametersContainerModuleHost)host));

            public override IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) =>
                _parameters = _descriptors.Select(item => new DescriptorSection(item)).Where(item => _types.ContainsKey(item.GetUniqueId()))
                    .Select(item => parameterFactory.Create(ContainerName, _types[item.GetUniqueId()], item.GetUniqueId(), item.GetCurrentCultureDisplayName(), false))
                    .ToList();

            /// <summary>The first value of the grid outside its descriptor's MIN and MAX, which the settings ask whether to leave.</summary>
            public override ValidationResult Validate()
            {
                var row = _grid?.Rows.Cast<DataGridViewRow>().FirstOrDefault(item => !IsInRange(item));
                if (row == null)
                    return ValidationResult.Success;
                var section = Section(row);
                return new ValidationResult(false,
                    $"{row.Cells[0].Value}: {row.Cells[2].Value} is outside the range {section.GetMinimumValue()} ... {section.GetMaximumValue()} and is not kept. Leave it?");
            }

            /// <summary>The values outside their limits give way to the kept ones.</summary>
            public override void Deactivate()
            {
                foreach (var row in _grid.Rows.Cast<DataGridViewRow>().Where(item => !IsInRange(item)))
                    row.Cells[2].Value = KeptValue(Section(row));
            }

            /// <summary>The values read are shown; those that differ from the values kept become the container's changes.</summary>
            public override string UpdateFromParameters()
            {
                foreach (var row in _grid.Rows.Cast<DataGridViewRow>())
                {
                    if (_parameters.FirstOrDefault(item => item.Index == (int)row.Cells[1].Value) is not { } parameter)
                        continue;
                    row.Cells[2].Value = parameter.Value;
                    Store(row);
                }
                return null;
            }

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
                    grid.Rows.Add(section.GetCurrentCultureDisplayName() ?? section.Name, id, KeptValue(section));
                }

                grid.CellEndEdit += (_, e) => Store(grid.Rows[e.RowIndex]);
                _host = host;
                return _grid = grid;
            }

            /// <summary>
            /// Keeps the row's value as a change of the container, when it is within its descriptor's limits and differs from the value kept
            /// (the container's change or else its default).
            /// </summary>
            private void Store(DataGridViewRow row)
            {
                if (!IsInRange(row) || Convert.ToString(row.Cells[2].Value) == KeptValue(Section(row)))
                    return;
                ConcatenateNodeValues(new DescriptionNodeValue((int)row.Cells[1].Value, ValueProperty, Convert.ToString(row.Cells[2].Value)));
                IsModified = true;
                _host.SaveContainerStoreModels(ParentModelInfo.GetModelChildren().Where(item => item.IsModified), _deviceInstanceUId);
            }

            private string KeptValue(DescriptorSection section) =>
                _values.LastOrDefault(item => item.ParameterId == section.GetUniqueId() && item.PropertyName == ValueProperty)?.Value ?? section.GetDefaultValue();

            private DescriptorSection Section(DataGridViewRow row) =>
                _descriptors.Select(item => new DescriptorSection(item)).First(item => item.GetUniqueId() == (int)row.Cells[1].Value);

            /// <summary>A value within the descriptor's MIN and MAX, where it has them; a value that is no number is outside them.</summary>
            private bool IsInRange(DataGridViewRow row)
            {
                var section = Section(row);
                decimal? Limit(string text) => decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var limit) ? limit : null;
                var (minimum, maximum) = (Limit(section.GetMinimumValue()), Limit(section.GetMaximumValue()));
                if (minimum == null && maximum == null)
                    return true;
                return decimal.TryParse(Convert.ToString(row.Cells[2].Value), NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                    && !(value < minimum) && !(value > maximum);
            }
        }
    }
}
