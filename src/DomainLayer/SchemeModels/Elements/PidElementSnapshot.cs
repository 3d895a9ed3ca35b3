/*
 * Holds a PID block's settings as read-only values, on top of the common block snapshot. These are
 * the three gains Kp, Ki and Kd, the power value with its minimum and maximum, and the operating
 * mode. The constructor stores each argument exactly as given.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class PidElementSnapshot
    {
        #region constructors

        public PidElementSnapshot(
            ElementBlockSnapshot elementBlockSnapshot,
            float kpValue,
            float kiValue,
            float kdValue,
            float powerValue,
            float powerMin,
            float powerMax,
            PidMode mode)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            KpValue = kpValue;
            KiValue = kiValue;
            KdValue = kdValue;
            PowerValue = powerValue;
            PowerMin = powerMin;
            PowerMax = powerMax;
            Mode = mode;
        }

        #endregion

        #region properties

        /// <summary>
        /// This is the shared block state that the snapshot extends. The element-level state is
        /// reached through it.
        /// </summary>
        public ElementBlockSnapshot ElementBlockSnapshot { get; }
        public float KpValue { get; }
        public float KiValue { get; }
        public float KdValue { get; }
        public float PowerValue { get; }
        public float PowerMin { get; }
        public float PowerMax { get; }
        public PidMode Mode { get; }

        #endregion
    }
}
