/*
 * A command naming a slave device and one of its variables by Guid, plus the Modbus request that
 * holds the new bit.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Changes the bit of a variable of a slave device.
    /// </summary>
    public sealed class ChangeVariableBitCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public Guid VariableUniqueId { get; }

        /// <summary>
        /// The whole request is sent, so the bit arrives together with the variable's type,
        /// register, register count and function.
        /// </summary>
        public ModbusRequest ModbusRequest { get; }

        public ChangeVariableBitCommand(Guid deviceUniqueId, Guid variableUniqueId, ModbusRequest modbusRequest)
        {
            DeviceUniqueId = deviceUniqueId;
            VariableUniqueId = variableUniqueId;
            ModbusRequest = modbusRequest;
        }
    }
}
