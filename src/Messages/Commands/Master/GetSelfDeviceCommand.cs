using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// Asks for the device itself as a slave on the network, with its variables.
    /// </summary>
    public sealed class GetSelfDeviceCommand : Command
    {
    }
}
