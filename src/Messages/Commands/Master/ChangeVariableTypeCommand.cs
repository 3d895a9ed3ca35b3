using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Changes the type of a variable of a slave device, with the request settings that go with it.
    /// </summary>
    public sealed class ChangeVariableTypeCommand : Command
    {
        public Guid DeviceGuid { get; }

        public Guid VariableGuid { get; }

        public VariableType Type { get; }

        public uint Register { get; }

        public int RegisterCount { get; }

        public uint Bit { get; }

        public ModbusFunction Function { get; }

        public ChangeVariableTypeCommand(Guid deviceGuid, Guid variableGuid, VariableType type, uint register, int registerCount, uint bit, ModbusFunction function)
        {
            DeviceGuid = deviceGuid;
            VariableGuid = variableGuid;
            Type = type;
            Register = register;
            RegisterCount = registerCount;
            Bit = bit;
            Function = function;
        }
    }
}
