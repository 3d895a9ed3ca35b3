using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
    /// <summary>
    /// Sent after the first register of a slave device's variable has changed; with the register count
    /// it gives the registers the variable occupies.
    /// </summary>
    public sealed class RemoteVariableRegisterChangedEvent : Event
    {
        public uint Register { get; }

        public int RegisterCount { get; }

        public Guid VariableUniqueId { get; }

        public Guid DeviceUniqueId { get; }

        public RemoteVariableRegisterChangedEvent(uint register, int registerCount, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Register = register;
            RegisterCount = registerCount;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
