using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    /// <summary>
    /// The variable or device is referenced in the project and was left in place.
    /// </summary>
    public sealed class VariableHasReferencesResult : CommandResult
    {
        public string Message { get; }

        public VariableHasReferencesResult(string message)
        {
            Message = message;
        }
    }
}
