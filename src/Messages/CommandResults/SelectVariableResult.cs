using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    /// <summary>
    /// The project variable the user chose.
    /// </summary>
    public sealed class SelectVariableResult : CommandResult
    {
        public VariableData Variable { get; }

        public SelectVariableResult(VariableData variable)
        {
            Variable = variable;
        }
    }
}
