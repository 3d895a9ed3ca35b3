/*
 * Immutable message naming a slave device and one of its variables by identifier, together with
 * the Modbus request describing the register change; all three values are set once in the
 * constructor.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Changes the register of a variable of a slave device.
    /// </summary>
    public sealed class ChangeVariableRegisterCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public Guid VariableUniqueId { get; }

        public ModbusRequest ModbusRequest { get; }

        public ChangeVariableRegisterCommand(Guid deviceUniqueId, Guid variableUniqueId, ModbusRequest modbusRequest)
        {
            DeviceUniqueId = deviceUniqueId;
            VariableUniqueId = variableUniqueId;
            ModbusRequest = modbusRequest;
        }
    }
}
