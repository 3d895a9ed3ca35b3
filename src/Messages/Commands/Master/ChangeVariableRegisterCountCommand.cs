using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Changes the register count of a variable of a slave device.
    /// </summary>
    public sealed class ChangeVariableRegisterCountCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public Guid VariableUniqueId { get; }

        public ModbusRequest ModbusRequest { get; }

        public ChangeVariableRegisterCountCommand(Guid deviceUniqueId, Guid variableUniqueId, ModbusRequest modbusRequest)
        {
            DeviceUniqueId = deviceUniqueId;
            VariableUniqueId = variableUniqueId;
            ModbusRequest = modbusRequest;
        }
    }
}
