/*
 * Per-field updates of a remote variable, each addressed by variable and device ids. Register,
 * type, function, bit and register-count updates each take the whole address set (type, register,
 * count, bit, function), not just the changed field; name, comment, period and the by-changing
 * flag take only their own value.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IUpdateRemoteVariableService
{
    void UpdateRegister(VariableType variableType, uint register, int registerCount,
        uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);

    void UpdateType(VariableType variableType, uint register, int registerCount,
        uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);

    /// <summary>
    /// Function comes before register here, unlike UpdateRegister; positional callers must follow
    /// this order.
    /// </summary>
    void UpdateFunction(VariableType variableType, RemoteVariableData.ModbusFunction function, uint register,
        int registerCount, uint bit, Guid variableUniqueId, Guid deviceUniqueId);

    /// <summary>
    /// Bit precedes register in this signature.
    /// </summary>
    void UpdateBit(VariableType variableType, uint bit, uint register, int registerCount,
        RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);

    void UpdateName(string name, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateComment(string comment, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdatePeriod(int period, Guid variableUniqueId, Guid deviceUniqueId);

    void UpdateByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId);

    /// <summary>
    /// Register count precedes register in this signature.
    /// </summary>
    void UpdateRegisterCount(VariableType variableType, int registerCount, uint register,
        uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);

    void UpdateVariableAsCommand(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId);
}
