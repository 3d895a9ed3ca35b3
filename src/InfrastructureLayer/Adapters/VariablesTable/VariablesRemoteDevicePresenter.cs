/*
 * Drives a table page of network variables for remote RS-485 devices. It shows one tab per device
 * and keeps one BindingSource per device in a dictionary keyed by that device. CurrentDevice
 * selects which source CurrentSource returns and which rows the CSV export writes. The
 * free-address lookup instead takes a device index. The column builders create combo-box columns
 * bound to each row's TypeVariable, ReadFunction and WriteFunction properties, and the read and
 * write choices come from the document's MasterModbus description.
 */
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

internal sealed class VariablesRemoteDevicePresenter : VariablesFilterablePresenter
{
    /// <summary>
    /// Starts empty after construction, so entries must be added through Sources before
    /// CurrentSource can be read.
    /// </summary>
    private readonly Dictionary<IRs485DeviceInfo, BindingSource> _sources;
    private readonly IList<IRs485DeviceInfo> _deviceInfos;
    private readonly GetFreeModbusAddressService _getFreeModbusAddressService;
    private readonly ExportVariablesToCsvService<RemoteNetworkVariableInfo> _exportVariablesToCsv;
    public string PageTitle { get; }
    public int SlotNumber { get; }
    public VariableInfoManager ManagerVariables { get; }
    public DocumentVariablesController VariablesController { get; }
    public IList<IRs485DeviceInfo> DeviceInfos => _deviceInfos;
    public IRs485DeviceInfo CurrentDevice { get; set; }
    public Dictionary<IRs485DeviceInfo, BindingSource> Sources => _sources;
    /// <summary>
    /// Throws KeyNotFoundException when CurrentDevice has no entry, and ArgumentNullException when
    /// CurrentDevice is null.
    /// </summary>
    public BindingSource CurrentSource => Sources[CurrentDevice];

    public VariablesRemoteDevicePresenter(int slotNumber, IList<IRs485DeviceInfo> deviceInfos, DrawingDocument document,
        DocumentVariablesController variablesController, VariablesPageConfig pageConfig, ISaveToFileService saveFileService) : base(document, pageConfig, saveFileService)
    {
        VariablesController = variablesController;
        SlotNumber = slotNumber;
        _deviceInfos = deviceInfos;
        _sources = new Dictionary<IRs485DeviceInfo, BindingSource>();
        ManagerVariables = document.ManagerInfoVariables;
        _getFreeModbusAddressService = new GetFreeModbusAddressService();
        // Families with VersionContainers below 2 title the page by slot, shown one-based, so
        // SlotNumber 0 reads as slot 1. Others use the master label.
        PageTitle = document.DeviceDescription.DeviceFamily.VersionContainers < 2 ?
            $"{Properties.Resources.NetworkVariables}, {Properties.Resources.Slot} {SlotNumber + 1}" :
            $"{Properties.Resources.NetworkVariables}, {Properties.Resources.Master}";
        _exportVariablesToCsv = new ExportVariablesToCsvService<RemoteNetworkVariableInfo>(new RemoteVariableToCsvConverter());
    }

    internal bool GetFreeModbusAddress(int deviceIndex, IEnumerable<StorageDescription> storages, VariableType variableType, out uint register, out uint bit)
    {
        // An out-of-range index or a null variable list throws InvalidOperationException rather
        // than returning false.
        var variables = _deviceInfos.ElementAtOrDefault(deviceIndex)?.GetDeviceVariables() ?? throw new InvalidOperationException();
        // The device's existing variables, converted to NetworkVariableData, go to the service
        // together with the storages. The return value and both out values come straight from the
        // service.
        return _getFreeModbusAddressService.GetForRemoteDevice(variableType,
            variables.Select(NetworkVariableData.FromRs485Variable), storages, out register, out bit);
    }

    public void InitTabStrip(NTabStrip tabStrip)
    {
        foreach (var deviceInfo in _deviceInfos)
        {
            // The tab text is "name, address". Param holds the device so it can be read back from
            // the tab.
            var dt = new NTab(string.Format("{0}, {1}", deviceInfo.Name, deviceInfo.Address), string.Empty, -1)
            {
                Param = deviceInfo
            };
            tabStrip.Tabs.Add(dt);
        }
    }

    public DataGridViewColumn GetTypeVariableColumn()
    {
        var typeVariable = new DataGridViewComboBoxColumn
        {
            FlatStyle = FlatStyle.Flat,
            Width = 90,
            HeaderText = Properties.Resources.String195
        };

        // Only these three types are offered, so a bound value of any other type has no matching
        // item.
        var dictTypes = new Dictionary<VariableType, string>
        {
            { VariableType.VT_BOOL, Owen.ProgrammableRelay.Properties.Resources.String3 },
            { VariableType.VT_UINT16, Owen.ProgrammableRelay.Properties.Resources.String4 },
            { VariableType.VT_INT16, Owen.ProgrammableRelay.Properties.Resources.String5 },
        };
        typeVariable.DataSource = new List<ComboBoxItem>(dictTypes.Select(t => new ComboBoxItem { Name = t.Value, Value = t.Key }));
        // The combo stores the enum value while showing the resource text, and DataPropertyName
        // binds it to the row's TypeVariable.
        typeVariable.ValueMember = "Value";
        typeVariable.DisplayMember = "Name";
        typeVariable.DataPropertyName = "TypeVariable";
        return typeVariable;
    }

    public DataGridViewColumn GetReadFunctionColumn()
    {
        var masterModbus = _document.DeviceDescription.MasterModbus ?? throw new ArgumentNullException("MasterModbus", Properties.Resources.MasterModbusError);
        var rf = new DataGridViewComboBoxColumn
        {
            FlatStyle = FlatStyle.Flat,
            Width = 90,
            HeaderText = Owen.ExternalInterfaces.Properties.Resources.ReadFunc
        };

        var funcs = new List<Rs485ReadFunction>(masterModbus.ReadFunctions);
        // Undefined is inserted first so that rows without a read function still match an item.
        funcs.Insert(0, Rs485ReadFunction.Undefined);

        rf.DataSource = new List<ComboBoxItem>(funcs.Select(f => new ComboBoxItem { Name = Owen.ExternalInterfaces.EnumHelper.GetDescription(f), Value = f }));
        rf.Name = "ReadFunction";
        rf.ValueMember = "Value";
        rf.DisplayMember = "Name";
        rf.DataPropertyName = "ReadFunction";
        return rf;
    }

    public DataGridViewColumn GetWriteFunctionColumn()
    {
        var masterModbus = _document.DeviceDescription.MasterModbus;
        if (masterModbus is null)
            throw new InvalidOperationException(Properties.Resources.MasterModbusError);
        var wf = new DataGridViewComboBoxColumn
        {
            FlatStyle = FlatStyle.Flat,
            Width = 90,
            HeaderText = Owen.ExternalInterfaces.Properties.Resources.WriteFunc
        };

        var funcs = new List<Rs485WriteFunction>(masterModbus.WriteFunctions);
        // As with reading, Undefined heads the list ahead of the device's supported write
        // functions.
        funcs.Insert(0, Rs485WriteFunction.Undefined);

        wf.DataSource = new List<ComboBoxItem> ( funcs.Select(f => new ComboBoxItem { Name = Owen.ExternalInterfaces.EnumHelper.GetDescription(f), Value = f }));

        wf.Name = "WriteFunction";
        wf.ValueMember = "Value";
        wf.DisplayMember = "Name";
        wf.DataPropertyName = "WriteFunction";
        return wf;
    }

    internal void SetVariableNameCellErrorText(IEnumerable<DataGridViewRow> rows, string errorText, INameVariableUniquenessService nameVariableUniqueness)
    {
        // The uniqueness check runs once over every variable the manager returns for a null
        // argument, not only over the given rows.
        var errors = nameVariableUniqueness.Check(_document.ManagerInfoVariables.GetVariables(null)).ToList();
        foreach (DataGridViewRow row in rows)
        {
            var data = (RemoteVariableDecorator)row.DataBoundItem!;
            // A row's name cell gets errorText when its InfoVariable is among the flagged ones and
            // is cleared otherwise, so earlier errors are removed. The cast throws if a row is
            // bound to anything other than RemoteVariableDecorator.
            row.Cells[MVP.BaseViewModel.GetPropertyName<string>(() => data.NameVariable)].ErrorText = errors.IndexOf(data.InfoVariable) >= 0 ? errorText : string.Empty;
        }
    }

    internal override void SaveVariablesToFile()
    {
        // Exports only the current device's rows and skips variables with null or empty names. The
        // final cast throws when the list is enumerated if an InfoVariable is not a
        // RemoteNetworkVariableInfo.
        var networkVariableInfos = Sources[CurrentDevice].List
             .Cast<RemoteVariableDecorator>()
             .Select(d => d.InfoVariable)
             .Where(d => !string.IsNullOrEmpty(d.NameVariable))
             .Cast<RemoteNetworkVariableInfo>();
        // For example, document Doc and device Pump at address 3 give Doc_<master label>_Pump_3.
        var defFileName = $"{((Nevron.Diagram.NDocument)_document).Name}_{Properties.Resources.Master}_{CurrentDevice.Name}_{CurrentDevice.Address}";
        _exportVariablesToCsv.ExportToFile(networkVariableInfos, defFileName, _saveFileService);
    }
}
