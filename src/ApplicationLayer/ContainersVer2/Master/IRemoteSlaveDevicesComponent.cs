/*
 * Internal store of remote slave devices and their remote variables, keyed by Guid. Devices can be
 * added, updated, removed and read; variables can be added, removed and listed per device. A
 * single variable is read by its own id alone, without a device id.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal interface IRemoteSlaveDevicesComponent
{
    void AddNewSlaveDevice(SlaveDeviceData deviceStructure);
    void UpdateSlaveDevice(SlaveDeviceData deviceStructure);
    void RemoveSlaveDevice(Guid deviceUniqueId);
    SlaveDeviceData GetSlaveDevice(Guid deviceUniqueId);
    IEnumerable<SlaveDeviceData> GetAllRemoteSlaveDeviceModels();
    void AddNewVariable(RemoteVariableData data, Guid deviceUniqueId);

    void RemoveVariableByUniqueId(Guid variableUniqueId, Guid deviceUniqueId);

    RemoteVariableData GetVariable(Guid variableUniqueId);
    IEnumerable<RemoteVariableData> GetAllRemoteVariables(Guid deviceUniqueId);
}
