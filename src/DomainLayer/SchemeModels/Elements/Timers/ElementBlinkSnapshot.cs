/*
 * Holds a blink timer block's settings as read-only values: the common block snapshot plus an on
 * time and an off time. Each time has its own scale, so the two phases can use different units.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers
{
    public sealed class ElementBlinkSnapshot
    {
        #region constructors

        public ElementBlinkSnapshot(
            ElementBlockSnapshot elementSnapshot,
            float timeOn,
            TimeScale timeOnScale,
            float timeOff,
            TimeScale timeOffScale)
        {
            ElementBlockSnapshot = elementSnapshot;
            TimeOn = timeOn;
            TimeOnScale = timeOnScale;
            TimeOff = timeOff;
            TimeOffScale = timeOffScale;
        }

        #endregion

        #region properties

        public ElementBlockSnapshot ElementBlockSnapshot { get; }

        /// <summary>
        /// TimeOn is read with TimeOnScale and TimeOff with TimeOffScale; a number means nothing
        /// without its own scale.
        /// </summary>
        public float TimeOn { get; }
        public TimeScale TimeOnScale { get; }

        public float TimeOff { get; }
        public TimeScale TimeOffScale { get; }

        #endregion
    }
}
