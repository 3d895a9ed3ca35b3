// Stand-in for the Modbus master add-on's message contract (MasterModbus.Messages): the values its messages carry.
namespace MasterModbus.Messages
{
    /// <summary>
    /// Types of the variables read from slave devices.
    /// </summary>
    public enum VariableType
    {
        Undefined,
        Word,
        Long,
        Float
    }

    /// <summary>
    /// Modbus functions a variable is read or written with.
    /// </summary>
    public enum ModbusFunction
    {
        None,
        FunctionCoil,
        FunctionDigitalInput,
        FunctionHoldingRegister,
        FunctionInputRegister,
        FunctionWriteCoil,
        FunctionWriteHoldingRegister,
        FunctionWriteMultipleCoil,
        FunctionWriteMultipleHoldingRegister
    }

    public enum ModbusProtocol
    {
        Rtu,
        Ascii,
        TcpIp
    }
}
