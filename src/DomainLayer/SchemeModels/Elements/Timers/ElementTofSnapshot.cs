/*
 * Holds a Tof timer block's settings as read-only values: the common block snapshot plus one
 * impulse time and the scale it is given in. Its shape matches the Ton and Tp snapshots.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers
{
    public sealed class ElementTofSnapshot
    {
        #region constructors

        public ElementTofSnapshot(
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
        /// A bare number; TimeScale gives its unit.
        /// </summary>
        public float ImpulseTime { get; }

        public TimeScale TimeScale { get; }


        #endregion
    }
}
