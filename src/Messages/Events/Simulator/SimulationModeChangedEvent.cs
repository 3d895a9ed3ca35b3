using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
    /// <summary>
    /// Sent when the simulator is switched on or off or changes the way it runs.
    /// </summary>
    public sealed class SimulationModeChangedEvent : Event
    {
        public SimulationMode Mode { get; }

        public SimulationModeChangedEvent(SimulationMode mode)
        {
            Mode = mode;
        }
    }
}
