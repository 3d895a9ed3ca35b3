using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
    /// <summary>
    /// Sent after the Modbus function with which the master polls a slave device's variable has changed.
    /// </summary>
    public sealed class ModbusFunctionChangedEvent : Event
    {
        public ModbusFunction Function { get; }

        public Guid VariableUniqueId { get; }

        public Guid DeviceUniqueId { get; }

        public ModbusFunctionChangedEvent(ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Function = function;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
