using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Asks for the slave devices the master polls.
    /// </summary>
    public sealed class GetSlaveDevicesCommand : Command
    {
    }
}
