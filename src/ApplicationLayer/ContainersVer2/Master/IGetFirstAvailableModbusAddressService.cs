/*
 * Looks for the first free Modbus register and bit for a variable type among existing network
 * variables within a maximum register count, giving them through out parameters beside a bool
 * result.
 */
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IGetFirstAvailableModbusAddressService
{
    bool ByVariableType(VariableType variableType, IEnumerable<NetworkVariableData> networkVariableDatas,
        int maxRegisterCount, out uint register, out uint bit);
}
