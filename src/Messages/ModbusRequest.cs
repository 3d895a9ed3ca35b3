namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// How the master reads or writes a variable of a slave device: type, register, register count, bit and function.
    /// </summary>
    public sealed class ModbusRequest
    {
        public VariableType VariableType { get; }

        public uint Register { get; }

        public int RegisterCount { get; }

        public uint Bit { get; }

        public ModbusFunction Function { get; }

        public ModbusRequest(VariableType variableType, uint register, int registerCount, uint bit, ModbusFunction function)
        {
            VariableType = variableType;
            Register = register;
            RegisterCount = registerCount;
            Bit = bit;
            Function = function;
        }
    }
}
