// Stand-in for the Modbus master add-on's events about slave device variables (MasterModbus.Messages.Events).
using CommandProcessor;

namespace MasterModbus.Messages.Events
{
    /// <summary>
    /// Base of the events about one variable of one slave device.
    /// </summary>
    public abstract class VariableEvent : Event
    {
        protected VariableEvent(Guid variableUniqueId, Guid deviceUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        public Guid VariableUniqueId { get; }

        public Guid DeviceUniqueId { get; }
    }

    public sealed class VariableNameChangedEvent : VariableEvent
    {
        public VariableNameChangedEvent(string name, Guid variableUniqueId, Guid deviceUniqueId)
            : base(variableUniqueId, deviceUniqueId)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public sealed class VariableCommentChangedEvent : VariableEvent
    {
        public VariableCommentChangedEvent(string comment, Guid variableUniqueId, Guid deviceUniqueId)
            : base(variableUniqueId, deviceUniqueId)
        {
            Comment = comment;
        }

        public string Comment { get; }
    }

    public sealed class VariablePollingPeriodChangedEvent : VariableEvent
    {
        public VariablePollingPeriodChangedEvent(int period, Guid variableUniqueId, Guid deviceUniqueId)
            : base(variableUniqueId, deviceUniqueId)
        {
            Period = period;
        }

        public int Period { get; }
    }

    /// <summary>
    /// Whether the variable is polled only when it changes.
    /// </summary>
    public sealed class VariableByChangingChangedEvent : VariableEvent
    {
        public VariableByChangingChangedEvent(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId)
            : base(variableUniqueId, deviceUniqueId)
        {
            ByChanging = byChanging;
        }

        public bool ByChanging { get; }
    }

    /// <summary>
    /// The variable that serves as the command of this one changed from <see cref="OldValue"/> to <see cref="NewValue"/>.
    /// </summary>
    public sealed class VariableAsCommandChangedEvent : VariableEvent
    {
        public VariableAsCommandChangedEvent(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId)
            : base(variableUniqueId, deviceUniqueId)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Guid OldValue { get; }

        public Guid NewValue { get; }
    }
}
