/*
 * Turns three user-entered reference resistances and the device's three measured values into
 * coefficients named CDM.A, CDM.B and CDM.C. The constructor checks both counts and copies the
 * values in low, middle, high order. Calculate then calls CdmCoefficientCalculator in A, B, C
 * order, because each step needs the earlier results. The results are narrowed to float.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    internal sealed class CdmRangeCoefficientCalculation : ICoefficientCalculation
    {
        private readonly double _userLowKOhmInput;
        private readonly double _userMidKOhmInput;
        private readonly double _userHighKOhmInput;
        private readonly double _lowVoltage;
        private readonly double _midVoltage;
        private readonly double _highVoltage;

        public CdmRangeCoefficientCalculation(IList<float> userInputs, Dictionary<int, float> deviceMeasured)
        {
            // Exactly three user inputs are required; null or any other count throws
            // AggregateException whose message is the parameter name.
            if (userInputs == null || userInputs.Count != 3) throw new AggregateException(nameof(userInputs));

            // A null dictionary gives a null Count, which is not 3, so it throws the same way.
            if (deviceMeasured?.Count != 3) throw new AggregateException(nameof(deviceMeasured));

            _userLowKOhmInput = userInputs[0];
            _userMidKOhmInput = userInputs[1];
            _userHighKOhmInput = userInputs[2];
            // The measured values must be keyed 0, 1 and 2; three entries under other keys pass
            // the count check but fail here with KeyNotFoundException.
            _lowVoltage = deviceMeasured[0];
            _midVoltage = deviceMeasured[1];
            _highVoltage = deviceMeasured[2];
        }

        public Dictionary<string, float> Calculate()
        {
            var cdmA = CdmCoefficientCalculator.CalculateCdmA(_userLowKOhmInput, _userMidKOhmInput, _userHighKOhmInput,
                _lowVoltage, _midVoltage, _highVoltage);
            var cdmB = CdmCoefficientCalculator.CalculateCdmB(_userMidKOhmInput, _userHighKOhmInput, _midVoltage,
                _highVoltage, cdmA);
            var cdmC = CdmCoefficientCalculator.CalculateCdmC(_userHighKOhmInput, _highVoltage, cdmA, cdmB);

            // Casting to float loses precision, and NaN or infinity from degenerate inputs passes
            // through unchanged.
            return new Dictionary<string, float>
            {
                {"CDM.A", (float) cdmA},
                {"CDM.B", (float) cdmB},
                {"CDM.C", (float) cdmC}
            };
        }
    }
}
