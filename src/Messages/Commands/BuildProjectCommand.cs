using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Asks to build the project; the result comes later as build events.
    /// </summary>
    public sealed class BuildProjectCommand : Command
    {
    }
}
