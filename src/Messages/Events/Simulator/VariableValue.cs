using System;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
    /// <summary>
    /// The value of one project variable, named by its unique id.
    /// </summary>
    public sealed class VariableValue
    {
        public object Value { get; }

        public Guid VariableUId { get; }

        public VariableValue(object value, Guid variableUId)
        {
            Value = value;
            VariableUId = variableUId;
        }
    }
}
