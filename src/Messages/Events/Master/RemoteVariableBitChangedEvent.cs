using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Master
{
    /// <summary>
    /// Sent after the bit of a slave device's variable within its register has changed.
    /// </summary>
    public sealed class RemoteVariableBitChangedEvent : Event
    {
        public uint Bit { get; }

        public Guid VariableUniqueId { get; }

        public Guid DeviceUniqueId { get; }

        public RemoteVariableBitChangedEvent(uint bit, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Bit = bit;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
