using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    /// <summary>
    /// The variable could not be added to the slave device.
    /// </summary>
    public sealed class VariableCanNotBeAddedResult : CommandResult
    {
        public string Message { get; }

        public VariableCanNotBeAddedResult(string message)
        {
            Message = message;
        }
    }
}
