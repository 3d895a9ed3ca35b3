/*
 * Converts a clock deviation measured over a 30-day month into a signed CCAL calibration value and
 * writes it to the device, closing the port in a finally block even when the write fails or
 * throws.
 */
using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Behaviors
{
    internal sealed class ClockCorrectionMcp7940N : IClockCorrectionStrategy
    {
        /// <summary>
        /// Количество секунд в месяце.
        /// <remarks>Такое значение секунд используется методикой расчета калибровки часов,
        ///01.01.1970 - день компенсации.
        /// </remarks> 
        /// </summary>
        private const int SecondsInMonth = 2592000;

        internal sbyte CalculateCorrection(float deviation)
        {
           // Divides by 2,592,000 s to get parts per million, then multiplies by 0.98304
           // (32768·60/2e6). For example, 2.592 s gives 0.98304, which Convert.ToSByte rounds to
           // 1. Results that round outside −128..127 throw OverflowException.
           return Convert.ToSByte(deviation / SecondsInMonth * 1e6f * 32768 * 60 / 2e6f);
        }

        public void WriteCorrection(Device device, float deviation)
        {
            var calDeviation =  CalculateCorrection(deviation);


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
