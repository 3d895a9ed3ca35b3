namespace ProgramRelayFbd.Messages.Events.Simulator
{
    /// <summary>
    /// How the simulator runs the program.
    /// </summary>
    public enum SimulationMode
    {
        /// <summary>
        /// The simulation is off.
        /// </summary>
        Off,

        /// <summary>
        /// The program runs cycle after cycle on the simulator's timer.
        /// </summary>
        WorkModel,

        /// <summary>
        /// The timer is stopped; steps are run one by one on request.
        /// </summary>
        Independent,

        /// <summary>
        /// The simulation advances step by step.
        /// </summary>
        Step
    }
}
