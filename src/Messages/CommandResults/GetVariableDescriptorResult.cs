using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    /// <summary>
    /// The project variable that was asked for.
    /// </summary>
    public sealed class GetVariableDescriptorResult : CommandResult
    {
        public VariableData Variable { get; }

        public GetVariableDescriptorResult(VariableData variable)
        {
            Variable = variable;
        }
    }
}
