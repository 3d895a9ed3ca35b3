/*
 * Presents the network variables of one RS-485 device for editing in a grid. The rows shown are
 * the document's network descriptors whose group name equals the device's group name. Created and
 * duplicated variables get the next free Modbus register and bit. Added and duplicated ones are
 * then registered with the variables controller, mark the document modified, cause the grid to be
 * revalidated and raise a domain event. Validation writes error text into the name and address
 * cells of each bound row. The same selection of variables is exported to CSV.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.Validators;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.MVP;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    internal sealed class VariablesNetworkPresenter : VariablesFilterablePresenter
    {
        private readonly GetFreeModbusAddressService _getFreeModbusAddressService;
        private readonly IExportVariablesToCsvService<NetworkVariableInfo> _exportVariablesToCsv;

        internal DocumentVariablesController VariablesController { get; }

        internal IRs485DeviceInfo DeviceInfo { get; }

        internal int SlotNumber => DeviceInfo.GetSlotNumber();

        public string PageTitle { get; }

        public bool Editable { get; set; }

        public VariablesNetworkPresenter(IRs485DeviceInfo deviceInfo, DrawingDocument document,
            DocumentVariablesController variablesController,
            VariablesPageConfig pageConfig, ISaveToFileService saveFileService,
            IExportVariablesToCsvService<NetworkVariableInfo> variableInfoToPersistencyService) : base(document, pageConfig, saveFileService)
        {
            DeviceInfo = deviceInfo ?? throw new ArgumentNullException("deviceInfo");

            VariablesController = variablesController ?? throw new ArgumentNullException("variablesController");
            _exportVariablesToCsv = variableInfoToPersistencyService ?? throw new ArgumentNullException("variableInfoToPersistencyService");

            _getFreeModbusAddressService = new GetFreeModbusAddressService();

            // Device families with container version below 2 title the page by slot, shown
            // one-based, so slot 0 appears as slot 1. Later versions use the slave title.
            PageTitle = document.DeviceDescription.DeviceFamily.VersionContainers < 2
                ? $"{Resources.NetworkVariables}, {Resources.Slot} {SlotNumber + 1}"
                : $"{Resources.NetworkVariables}, {Resources.Slave}";
        }

        internal bool GetFreeModbusAddress(IEnumerable<StorageDescription> storages, VariableType variableType,
            out uint register, out uint bit)
        {
            // The device's current variables are converted to NetworkVariableData so the service
            // can see which addresses are taken. The method returns false when no address is free.
            return _getFreeModbusAddressService.GetForSelfDevice(variableType, DeviceInfo.GetDeviceVariables()
                .Select(NetworkVariableData.FromRs485Variable), storages, out register, out bit);
        }

        internal SourceList<NetworkVariableDecorator> GetSourceDecorators(
            IVariableReferenceService variableReferenceService,
            IWin32Window owner)
        {
            // Each selected variable is wrapped in a decorator that carries the reference service
            // and the owner window.
            return new SourceList<NetworkVariableDecorator>(SelectVariables()
                .Select(item => new NetworkVariableDecorator(item, variableReferenceService, owner)));
        }

        public DataGridViewColumn GetTypeVariableColumn()
        {
            var deviceDescription = _document.DeviceDescription;

            return new DataGridViewComboBoxColumn
            {
                FlatStyle = FlatStyle.Flat,
                Width = 90,
                HeaderText = Resources.String195,
                DataSource = new List<ComboBoxItem>(ComboBoxItem.GetItems<VariableType>(info => !Attribute.IsDefined(info, typeof(BrowsableFloatAttribute)) || deviceDescription.CanFloat)),
                ValueMember = "Value",
                DisplayMember = "Name",
                DataPropertyName = nameof(NetworkVariableDecorator.TypeVariable),
                SortMode = DataGridViewColumnSortMode.Automatic
            };
        }

        internal void ValidateVariableNames(DataGridViewRowCollection rows)
        {
            // Uniqueness is checked across all variables in the document, not only this device's.
            // A row is flagged when its InfoVariable appears among the descriptors that clash.
            var descriptors =
                NameVariableUniquenessService.Instance.Check(_document.ManagerInfoVariables.GetVariables())
                    .ToList();

            foreach (var row in rows.Cast<DataGridViewRow>())
            {
                var decorator = (NetworkVariableDecorator) row.DataBoundItem;

                row.Cells[BaseViewModel.GetPropertyName(() => decorator.NameVariable)].ErrorText =
                    descriptors.IndexOf(decorator.InfoVariable) >= 0 ? Resources.NameVariableIsAlreadyUsed : string.Empty;
            }
        }

        internal NetworkVariableInfo CreateVariable(string name, VariableType variableType,
            IEnumerable<StorageDescription> storageDescriptions)
        {
            uint freeRegister;
            uint freeBit;
            // The free address is looked up before any model is built. If none is left,
            // ModbusRegisterOutOfRangeException is thrown and nothing is created.
            if (!GetFreeModbusAddress(storageDescriptions, variableType, out freeRegister,
                out freeBit))
                throw new ModbusRegisterOutOfRangeException(Owen.ExternalInterfaces.Properties.Resources
                    .AddressRangeExhaused);

            var variableModel = DeviceInfo.CreateVariableModel(variableType);

            variableModel.Name = name;
            variableModel.Register = freeRegister;
            variableModel.Bit = freeBit;

            // The model's VariableId can only be set after construction, because the id comes from
            // the new NetworkVariableInfo. The result is not registered with the controller here;
            // AddVariable does that step.
            var variable = new NetworkVariableInfo(variableModel, Document.UniqueId);
            variableModel.VariableId = variable.UniqueId;

            return variable;
        }

        internal NetworkVariableInfo DuplicateVariable(NetworkVariableInfo variable,
            IEnumerable<StorageDescription> storageDescriptions, DataGridViewRowCollection rowCollection,
            BaseValidator<IRs485VariableInfo> validator)
        {
            uint freeRegister;
            uint freeBit;

            // When no address is free, this method throws ArgumentOutOfRangeException, while
            // CreateVariable throws the Modbus exception.
            if (!GetFreeModbusAddress(storageDescriptions, variable.TypeVariable, out freeRegister, out freeBit))
                throw new ArgumentOutOfRangeException(Owen.ExternalInterfaces.Properties.Resources
                    .AddressRangeExhaused);

            // The clone gets a new id, a fresh indexed name and the free address so that it does
            // not clash with its source. A null name is used as an empty base name.
            var newVariable = (NetworkVariableInfo) variable.CloneWithNewId();

            newVariable.NameVariable = GetNextIndexedVariableName(newVariable.NameVariable ?? "");
            newVariable.VariableModel.Register = freeRegister;
            newVariable.VariableModel.Bit = freeBit;

            VariablesController.AddVariableModelFromDescriptor(newVariable);
            Document.IsModified = true;

            // Validation runs after the controller holds the copy, so the name and address checks
            // include it. The event is created lazily and carries both the new id and the source
            // id.
            ValidateVariableTable(rowCollection, validator);

            DomainEvents.RaiseWithDeferredCreation(() =>
                new NetworkVariableDuplicatedEvent(newVariable.UniqueId, variable.UniqueId));

            return newVariable;
        }

        internal void AddVariable(BaseVariableInfo variable, DataGridViewRowCollection rowCollection,
            BaseValidator<IRs485VariableInfo> validator)
        {
            // The variable is cast with "as", so a descriptor that is not a network variable
            // reaches the controller as null.
            VariablesController.AddVariableModelFromDescriptor(variable as INetworkVariableInfo);

            Document.IsModified = true;

            ValidateVariableTable(rowCollection, validator);

            var determineVariableTypeService = new DetermineVariableTypeService();
            var variableType = determineVariableTypeService.DetermineByNetworkVariable(variable as NetworkVariableInfo);

            // An enum-typed variable starts with one default enum value in its mapping parameter;
            // every other type gets an empty list.
            IEnumerable<string> enumValues = variableType == VariableType.Enum
                ? new List<string> { Resources.DefaultMappingParameterEnumValue }
                : Enumerable.Empty<string>();

            DomainEvents.RaiseWithDeferredCreation(() =>
                new NetworkVariableAddedEvent(variable.UniqueId,
                    new MappingParameter(variable.NameVariable, variable.TypeVariable, null, null)
                    { EnumValues = enumValues.ToList() }));
        }

        internal void ValidateVariableTable(DataGridViewRowCollection rowCollection, BaseValidator<IRs485VariableInfo> validator)
        {
            // Names are checked first and addresses second; the two checks write to different
            // cells.
            ValidateVariableNames(rowCollection);

            MarkInvalidAddress(rowCollection, validator);
        }

        internal void MarkInvalidAddress(DataGridViewRowCollection rowCollection,
            BaseValidator<IRs485VariableInfo> validator)
        {
            foreach (var row in rowCollection.Cast<DataGridViewRow>())
            {
                // Rows that are not bound to a decorator, and rows with no name, are skipped.
                if (!(row.DataBoundItem is NetworkVariableDecorator decorator)
                    || string.IsNullOrEmpty(decorator.NameVariable))
                    continue;

                var variable = ((NetworkVariableInfo) decorator.InfoVariable).VariableModel;
                var register = variable.Register;

                var cell = row.Cells[BaseViewModel.GetPropertyName(() => decorator.AddressRegisterString)];
                // The old error is cleared first, so an address that is now valid loses its
                // earlier message.
                cell.ErrorText = string.Empty;
                // The memory range is checked first. Only for a register in range are
                // intersections with other variables checked, and any message from that check is
                // written into the cell through the callback.
                if (!validator.IsValid(register, variable,
                    new Rs485Request(Rs485ValidatingParameter.MemoryRange), null))
                {
                    cell.ErrorText = Owen.ExternalInterfaces.Properties.Resources.VariableAddressError;
                }
                else
                {
                    validator.IsValid(register, variable,
                        new Rs485Request(Rs485ValidatingParameter.MemoryIntersections),
                        message => cell.ErrorText = message);
                }
            }
        }

        internal override void SaveVariablesToFile()
        {
            // The file name is the document name, an underscore, and then the page title.
            _exportVariablesToCsv.ExportToFile(SelectVariables(), _document?.Name + "_" + PageTitle, _saveFileService);
        }

        private IEnumerable<NetworkVariableInfo> SelectVariables()
        {
            // Group names are compared ordinally, so a difference in letter case keeps a variable
            // off this page.
            return _document.GetVariableDescriptors().OfType<NetworkVariableInfo>()
                .Where(v => string.Equals(DeviceInfo.GetGroupName(), v.GroupName, StringComparison.Ordinal));
        }
    }
}
