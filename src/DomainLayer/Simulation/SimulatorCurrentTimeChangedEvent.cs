/*
 * Domain event carrying the simulator's new current time; only code in the same assembly can
 * create it, through the internal constructor.
 */
using System;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    public sealed class SimulatorCurrentTimeChangedEvent : DomainEvent
    {
        public TimeSpan CurrentTime { get; private set; }

        internal SimulatorCurrentTimeChangedEvent(TimeSpan currentTime)
        {
            CurrentTime = currentTime;
        }
    }
}
