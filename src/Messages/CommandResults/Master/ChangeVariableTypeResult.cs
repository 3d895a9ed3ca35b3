using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    /// <summary>
    /// The type and Modbus function of the variable after its type was changed.
    /// </summary>
    public sealed class ChangeVariableTypeResult : CommandResult
    {
        public VariableType Type { get; }

        public ModbusFunction Function { get; }

        public ChangeVariableTypeResult(VariableType type, ModbusFunction function)
        {
            Type = type;
            Function = function;
        }
    }
}
