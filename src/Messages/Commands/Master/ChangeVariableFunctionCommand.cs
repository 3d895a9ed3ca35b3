using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Changes the Modbus function of a variable of a slave device.
    /// </summary>
    public sealed class ChangeVariableFunctionCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public Guid VariableUniqueId { get; }

        public ModbusRequest ModbusRequest { get; }

        public ChangeVariableFunctionCommand(Guid deviceUniqueId, Guid variableUniqueId, ModbusRequest modbusRequest)
        {
            DeviceUniqueId = deviceUniqueId;
            VariableUniqueId = variableUniqueId;
            ModbusRequest = modbusRequest;
        }
    }
}
