using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Asks for the settings of the project's main device.
    /// </summary>
    public sealed class GetProjectSettingsCommand : Command
    {
    }
}
