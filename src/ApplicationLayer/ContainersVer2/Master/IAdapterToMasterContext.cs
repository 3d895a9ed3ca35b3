/*
 * Receives change notifications for a device's remote variables: register value with register
 * count, bit, and Modbus function changes, plus intersections found among a set of remote
 * variables. Each notification carries the device's unique id.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IAdapterToMasterContext
{
    void NotifyOnRemoteVariableIntersection(
        IEnumerable<RemoteVariableData> remoteVariables, Guid deviceUniqueId);

    void NotifyOnVariableRegisterChanged(
        uint newRegisterValue,
        int newRegisterCountValue,
        Guid variableUniqueId,
        Guid deviceUniqueId);

    void NotifyOnVariableBitChanged(uint bit, Guid variableUniqueId, Guid deviceUniqueId);
    void NotifyOnModbusFunctionChanged(RemoteVariableData.ModbusFunction function, Guid variableUniqueId,
        Guid deviceUniqueId);
}
