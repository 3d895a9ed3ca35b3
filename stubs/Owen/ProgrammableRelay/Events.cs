// Stand-in for the maker's framework: events of the programmable relay's model (Owen.ProgrammableRelay.Events, Owen.ProgrammableRelay.ContainersVer2.Events).
using Owen.General;

namespace Owen.ProgrammableRelay.Events
{
    /// <summary>A variable's type changed.</summary>
    public class VariableTypeChangedEvent : DomainEvent
    {
        public VariableTypeChangedEvent(VariableType oldValue, VariableType newValue, Guid variableUniqueId)
        {
            OldValue = oldValue;
            NewValue = newValue;
            VariableUniqueId = variableUniqueId;
        }

        public VariableType OldValue { get; }

        public VariableType NewValue { get; }

        public Guid VariableUniqueId { get; }
    }

    /// <summary>A variable's name changed.</summary>
    public class VariableNameChangedEvent : DomainEvent
    {
        public VariableNameChangedEvent(Guid variableUniqueId)
        {
            VariableUniqueId = variableUniqueId;
        }

        public Guid VariableUniqueId { get; }
    }
}

namespace Owen.ProgrammableRelay.ContainersVer2.Events
{
    /// <summary>The checksum of a built program is known; it is raised when the program is written.</summary>
    public class ProgramCrcCalculatedEvent : DomainEvent
    {
        public ProgramCrcCalculatedEvent(uint crc)
        {
            Crc = crc;
        }

        public uint Crc { get; }
    }
}
