/*
 * Creates variable table pages for RAM, service, network, remote network, input and output
 * variables. RAM and both network pages take a grid behavior and an optional VariablePageMode,
 * Default when omitted; network pages also take device info and a document variables controller.
 * The service page takes only a read-only flag.
 */
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IVariablePageFactory
{
    IVariablesTablePage CreateRamVariablesPage(DataGridBaseBehavior dataGridBehavior, VariablePageMode mode = VariablePageMode.Default);

    IVariablesTablePage CreateServiceVariablesPage(bool isReadOnly);

    IVariablesTablePage CreateNetworkVariablesPage(NetworkDataGridBaseBehavior dataGridBehavior,
        IRs485DeviceInfo deviceInfo, DocumentVariablesController variablesController, VariablePageMode mode = VariablePageMode.Default);

    /// <summary>
    /// Takes a slot number and a list of IRs485DeviceInfo rather than one device info.
    /// </summary>
    IVariablesTablePage CreateRemoteNetworkVaraiblesPage(DataGridBaseBehavior dataGridBehavior, int slotNumber,
        IList<IRs485DeviceInfo> deviceInfos, DocumentVariablesController variablesController, VariablePageMode mode = VariablePageMode.Default);

    IVariablesTablePage CreateInputVariablesPage();

    IVariablesTablePage CreateOutputVariablesPage();
}
