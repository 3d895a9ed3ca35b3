/*
 * Extends a PID snapshot with the PorogSp, Tsm, Timp and Yluft values and an output type. It wraps
 * PidElementSnapshot instead of inheriting from it. So the common block state is reached through
 * PidElementSnapshot.ElementBlockSnapshot, one level deeper than in the plain PID snapshot.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class PidWithValveElementSnapshot
    {
        #region constructors

        public PidWithValveElementSnapshot(
            PidElementSnapshot pidElementSnapshot,
            float porogSpValue,
            float tsmValue,
            float timpValue,
            float yluftValue,
            OutputType outputType)
        {
            PidElementSnapshot = pidElementSnapshot;
            PorogSpValue = porogSpValue;
            TsmValue = tsmValue;
            TimpValue = timpValue;
            YluftValue = yluftValue;
            OutputType = outputType;
        }

        #endregion

        #region properties

        public PidElementSnapshot PidElementSnapshot { get; }
        public float PorogSpValue { get; }
        public float TsmValue { get; }
        public float TimpValue { get; }
        public float YluftValue { get; }
        public OutputType OutputType { get; }

        #endregion
    }
}
