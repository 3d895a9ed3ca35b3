using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
    /// <summary>
    /// Sent after the simulator has run one step of the program.
    /// </summary>
    public sealed class StepWasRunEvent : Event
    {
    }
}
