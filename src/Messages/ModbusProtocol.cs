namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// The Modbus framing the master uses with a slave device.
    /// </summary>
    public enum ModbusProtocol
    {
        Ascii,
        Rtu,
        TcpIp
    }
}
