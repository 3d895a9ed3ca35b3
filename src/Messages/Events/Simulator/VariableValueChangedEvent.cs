using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
    /// <summary>
    /// Sent with the variables whose values the simulator set, at its start or during a step.
    /// </summary>
    public sealed class VariableValueChangedEvent : Event
    {
        public IReadOnlyList<VariableValue> Values { get; }

        public VariableValueChangedEvent(IEnumerable<VariableValue> values)
        {
            Values = values.ToList();
        }
    }
}
