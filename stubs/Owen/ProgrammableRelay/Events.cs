// Stand-in for the maker's framework: events of the programmable relay's model (Owen.ProgrammableRelay.Events, Owen.ProgrammableRelay.ContainersVer2.Events).
using Owen.General;

namespace Owen.ProgrammableRelay.Events
{
    /// <summary>A memory area of the device cannot hold what the program places in it.</summary>
    public class OutOfMemoryEvent : DomainEvent
    {
        public OutOfMemoryEvent(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    /// <summary>A variable's type changed.</summary>
    public class VariableTypeChangedEvent : DomainEvent
    {
        public VariableTypeChangedEvent(VariableType oldValue, VariableType newValue, Guid variableInfoGuid)
        {
            OldValue = oldValue;
            NewValue = newValue;
            VariableInfoGuid = variableInfoGuid;
        }

        public VariableType OldValue { get; }

        public VariableType NewValue { get; }

        public Guid VariableInfoGuid { get; }
    }

    /// <summary>Arguments of a change of a variable model's type.</summary>
    public class VariableTypeChangedEventArgs : EventArgs
    {
        public VariableTypeChangedEventArgs(VariableType oldValue, VariableType newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public VariableType OldValue { get; }

        public VariableType NewValue { get; }
    }

    /// <summary>A variable's name changed.</summary>
    public class VariableNameChangedEvent : DomainEvent
    {
        public VariableNameChangedEvent(Guid variableInfoGuid)
        {
            VariableInfoGuid = variableInfoGuid;
        }

        public Guid VariableInfoGuid { get; }
    }

    /// <summary>The type of a variable of a remote device changed in its model.</summary>
    public class RemoteVariableTypeChangedEvent : DomainEvent
    {
        public RemoteVariableTypeChangedEvent(Guid variableInfoGuid, Guid variableModelGuid, VariableType oldValue, VariableType newValue)
        {
            VariableInfoGuid = variableInfoGuid;
            VariableModelGuid = variableModelGuid;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Guid VariableInfoGuid { get; }

        public Guid VariableModelGuid { get; }

        public VariableType OldValue { get; }

        public VariableType NewValue { get; }
    }

    /// <summary>The name of a variable of a remote device changed in its model.</summary>
    public class RemoteVariableNameChangedEvent : DomainEvent
    {
        public RemoteVariableNameChangedEvent(Guid variableUniqueId, Guid variableModelUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            VariableModelUniqueId = variableModelUniqueId;
        }

        public Guid VariableUniqueId { get; }

        public Guid VariableModelUniqueId { get; }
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
