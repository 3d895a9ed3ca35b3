/*
 * Gives an instance's first Modbus register as the start register plus the offset times the
 * instance number; for example, start 100, offset 20 and instance 2 give 140.
 */
using Owen.DeviceContainersVer2.Entities;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;

public sealed class CalculateStartModbusRegisterService
{
    public int CalculateByInstanceNumber(int instanceNumber, AutoParamSettings autoParamSettings)
    {
        return autoParamSettings.StartModbusRegister + (autoParamSettings.ExpOffset * instanceNumber);
    }
}
