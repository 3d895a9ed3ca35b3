namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Hands the requests of the Modbus master's variables on to its command processor.
    /// </summary>
    public interface IMasterModbusOutputAdapter
    {
    }
}
