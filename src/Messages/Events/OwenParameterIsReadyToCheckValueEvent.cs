using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Asks the context that talks to the device to read a parameter of the device's own protocol and
    /// check that it holds one of the given values.
    /// </summary>
    public sealed class OwenParameterIsReadyToCheckValueEvent : Event
    {
        public int HashCode { get; }

        public string Name { get; }

        public IReadOnlyList<string> Values { get; }

        public int Index { get; }

        public Type TypeParameter { get; }

        public bool HasIndex { get; }

        /// <summary>
        /// Message shown to the user when the value read is none of <see cref="Values"/>.
        /// </summary>
        public string FailureMessage { get; }

        public OwenParameterIsReadyToCheckValueEvent(int hashCode, string name, IEnumerable<string> values, int index,
            Type typeParameter, bool hasIndex, string failureMessage)
        {
            HashCode = hashCode;
            Name = name;
            Values = values.ToList();
            Index = index;
            TypeParameter = typeParameter;
            HasIndex = hasIndex;
            FailureMessage = failureMessage;
        }
    }
}
