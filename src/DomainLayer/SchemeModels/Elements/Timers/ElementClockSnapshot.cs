namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers
{
    /// <summary>
    /// Saved state of a real-time clock block: its switch-on and switch-off times with their masks.
    /// </summary>
    public sealed class ElementClockSnapshot
    {
        public ElementClockSnapshot(ElementBlockSnapshot elementBlockSnapshot, ValuePropertyClock timeOn, ValuePropertyClock timeOff)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            TimeOn = timeOn;
            TimeOff = timeOff;
        }

        public ElementBlockSnapshot ElementBlockSnapshot { get; }

        public ValuePropertyClock TimeOn { get; }

        public ValuePropertyClock TimeOff { get; }
    }
}
