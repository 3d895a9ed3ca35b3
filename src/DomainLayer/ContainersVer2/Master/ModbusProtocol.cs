/*
 * Modbus protocol options; None is the default value 0.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

public enum ModbusProtocol
{
    None,
    Rtu,
    Ascii,
    TcpIp
}
