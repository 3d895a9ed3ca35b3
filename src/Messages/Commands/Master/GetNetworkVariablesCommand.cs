using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Asks for the network variables of the device itself.
    /// </summary>
    public sealed class GetNetworkVariablesCommand : Command
    {
    }
}
