/*
 * Holds a Tp timer block's settings as read-only values: the common block snapshot, an impulse
 * time and its time scale. The layout matches the Ton and Tof snapshots.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers
{
    public sealed class ElementTpSnapshot
    {
        #region constructors

        public ElementTpSnapshot(
            ElementBlockSnapshot elementBlockSnapshot,
            float impulseTime,
            TimeScale timeScale)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            ImpulseTime = impulseTime;
            TimeScale = timeScale;
        }

        #endregion

        #region properties

        public ElementBlockSnapshot ElementBlockSnapshot { get; }

        /// <summary>
        /// A plain number whose unit comes from TimeScale.
        /// </summary>
        public float ImpulseTime { get; }

        public TimeScale TimeScale { get; }


        #endregion
    }
}
