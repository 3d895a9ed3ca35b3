namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// The Modbus function with which the master reads or writes a variable of a slave device.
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
}
