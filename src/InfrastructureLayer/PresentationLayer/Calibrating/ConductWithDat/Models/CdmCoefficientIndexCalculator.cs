/*
 * Finds a channel's coefficient slot in a flat table. The slot is a per-channel offset, plus the
 * range index, plus 2 for positive polarity or 0 for negative. Offsets grow by steps that
 * alternate between 4 and 8; any other polarity value throws.
 */
using System;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    internal class CdmCoefficientIndexCalculator : ICalibrationIndex
    {
        private readonly int _channelIndex;
        private readonly int _rangeIndex;
        private readonly int _polarityShift;

        public CdmCoefficientIndexCalculator(int channelIndex, int rangeIndex, CdmVoltagePolarity polarity)
        {
            _channelIndex = channelIndex;
            _rangeIndex = rangeIndex;
            _polarityShift = polarity switch
            {
                CdmVoltagePolarity.Positive => 2,
                CdmVoltagePolarity.Negative => 0,
                _ => throw new NotSupportedException()
            };
        }

        public int Index => CalculateShift(_channelIndex) + _rangeIndex + _polarityShift;

        private int CalculateShift(int index)
        {
            var result = 0;
            // Odd steps add 4 and even add 8: channel 0 → 0, 1 → 4, 2 → 12, 3 → 16; channel 2,
            // range 1, positive gives 12+1+2 = 15. A zero or negative index gives 0.
            for (var i = 1; i <= index; i++)
            {
                result += i % 2 == 0 ? 8 : 4;
            }

            return result;
        }
    }
}
