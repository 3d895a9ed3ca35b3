namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers
{
    /// <summary>
    /// Saved state of a weekly clock block: the clock's times and the days of the week it works on.
    /// </summary>
    public sealed class ElementClockWeekSnapshot
    {
        public ElementClockWeekSnapshot(ElementClockSnapshot elementClockSnapshot, ElementClockWeek.Week week)
        {
            ElementClockSnapshot = elementClockSnapshot;
            Week = week;
        }

        public ElementClockSnapshot ElementClockSnapshot { get; }

        public ElementClockWeek.Week Week { get; }
    }
}
