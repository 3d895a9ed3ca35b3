/*
 * Turns a clock deviation into a CCAL value in steps of 2.4719238 seconds, rounded and limited to
 * ±63, and writes it to the device, closing the port afterward even on failure.
 */
using System;

namespace ProgramRelayFBD.Behaviors
{
    internal sealed class ClockCorrectionStrategy : IClockCorrectionStrategy
    {
        public void WriteCorrection(Device device, float deviation)
        {
            // 1 знач.отклонения соотвестсует 2.4719238 секундам
            var val = deviation;
            val /= (float) 2.4719238;
            // Adding or subtracting 0.5 before the truncating sbyte cast rounds half away from
            // zero. For example, 10 s gives 4.045, then 4.545, stored as 4; −10 s gives −4.
            if (val > 0)
            {
                val += (float) 0.5;
            }
            else
            {
                val -= (float) 0.5;
            }

            if (val > 63)
            {
                val = 63;
            }
            else if (val < -63)
            {
                val = -63;
            }

            var calDeviation = (sbyte)(val); // Значение калибровочной записи параметра CCAL. 


            var ccalParam = new Parameter("CCAL", typeof(sbyte)) { Value = calDeviation.ToString() };
            try
            {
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
