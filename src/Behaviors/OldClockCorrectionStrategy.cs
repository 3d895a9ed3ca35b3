using System;

namespace ProgramRelayFBD.Behaviors
{
    /// <summary>
    /// Maps a deviation to CCAL using asymmetric steps: 10.7 per unit when negative, 5.35 per unit
    /// when positive.
    /// </summary>
    internal sealed class OldClockCorrectionStrategy : IClockCorrectionStrategy
    {
        public void WriteCorrection(Device device, float deviation)
        {
            sbyte calDeviation = 0;
            var dValue = deviation;
            // Если мы отстаем, то прибавляем к часам определенное значение. В противном случае, когда время спешит, отнимаем.
            if (dValue < 0)
            {
                // The clamps keep the cast in range, e.g. -331.7 gives (-337.05)/10.7 = -31 and
                // 165.85 gives 168.525/5.35 = 31.
                if (dValue < -331.7f)
                {
                    dValue = -331.7f;
                }
                // The half-step offset rounds half away from zero before the truncating cast, e.g.
                // -16 gives -21.35/10.7 = -1.
                calDeviation = (sbyte)((dValue - 5.35f) / 10.7f); //Значение калибровочной записи параметра CCAL.
            }
            else if (dValue >= 0)
            {
                if (dValue > 165.85f)
                {
                    dValue = 165.85f;
                }
                calDeviation = (sbyte)((dValue + 2.675f) / 5.35f); //Значение калибровочной записи параметра CCAL.
            }
            var ccalParam = new Parameter("CCAL", typeof(sbyte)) { Value = calDeviation.ToString() };
            try
            {
                // The port is always closed by finally, even when the write throws.
                device.TryOpenPort();
                if (!device.WriteParameter(ccalParam))
                    throw new Exception(Properties.Resources.String418 + ccalParam.Error);
            }
            finally
            {
                device.TryClosePort();
            }
        }
    }
}
