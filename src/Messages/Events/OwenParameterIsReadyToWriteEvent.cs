using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Asks the context that talks to the device to write a parameter of the device's own protocol.
    /// </summary>
    public sealed class OwenParameterIsReadyToWriteEvent : Event
    {
        public int HashCode { get; }

        public string Name { get; }

        public string Value { get; }

        public int Index { get; }

        public Type TypeParameter { get; }

        public bool HasIndex { get; }

        /// <summary>
        /// Message shown to the user when the write fails.
        /// </summary>
        public string FailureMessage { get; }

        /// <summary>
        /// The written value is read back and checked.
        /// </summary>
        public bool IsChecking { get; }

        public OwenParameterIsReadyToWriteEvent(int hashCode, string name, string value, int index, Type typeParameter,
            bool hasIndex, string failureMessage, bool isChecking)
        {
            HashCode = hashCode;
            Name = name;
            Value = value;
            Index = index;
            TypeParameter = typeParameter;
            HasIndex = hasIndex;
            FailureMessage = failureMessage;
            IsChecking = isChecking;
        }
    }
}
