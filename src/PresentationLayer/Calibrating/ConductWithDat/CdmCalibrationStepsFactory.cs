/*
 * Builds the ordered list of calibration stages for one channel of a CDM measuring input, where
 * each step measures positive and negative voltage and the last step writes coefficients to the
 * device. Two measurement steps, one per polarity indexer, store readings into four dictionaries
 * keyed by point index: low and high range, each for both polarities. Six measurement stages fill
 * those dictionaries. The final stage then pairs them with the user's reference values, computes
 * coefficients and writes them in one batch. The caller must therefore run the stages in the order
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat;

internal class CdmCalibrationStepsFactory : CalibrationStepsFactory
{
    /// <summary>
    /// Fixed at construction; `CreateSteps` uses these in place of the indexer passed to it.
    /// </summary>
    private readonly CdmInputIndexer _positiveIndexer;
    private readonly CdmInputIndexer _negativeIndexer;

    public CdmCalibrationStepsFactory(float filterTime, int channelsCount, int channel, IParametersCommunication communication,
        CdmInputIndexer positiveIndexer, CdmInputIndexer negativeIndexer) : 
        base(filterTime, channelsCount, channel, communication)
    {
        _positiveIndexer = positiveIndexer ?? throw new ArgumentNullException(nameof(positiveIndexer));
        _negativeIndexer = negativeIndexer ?? throw new ArgumentNullException(nameof(negativeIndexer));
    }

    /// <summary>
    /// Reading this property throws `NotSupportedException`.
    /// </summary>
    protected override string ErrorMessageTemplate => throw new NotSupportedException();

    /// <summary>
    /// The `IInputIndexer` argument is ignored. `userInput` must hold at least six reference
    /// values: the first three for the low range and the rest for the high range. Otherwise
    /// building the stage messages throws `ArgumentOutOfRangeException`.
    /// </summary>
    public override IEnumerable<(Action Step, string Name, int ProgressValue)> CreateSteps(int channel,
        List<float> userInput, IInputIndexer _)
    {
        var measurePositiveVoltageStep =
            new CalibrationMeasurmentStep(_filterParameter, _positiveIndexer, _communication);

        // These dictionaries are captured by the local functions below. The measurement stages
        // fill them and `WriteAdcCoifficients` reads them, so they stay empty until the
        // measurement stages have run.
        var measuredLowPositiveValues = new Dictionary<int, float>();
        var measuredHighPositiveValues = new Dictionary<int, float>();

        var measureNegativeVoltageStep =
            new CalibrationMeasurmentStep(_filterParameter, _negativeIndexer, _communication);

        var measuredLowNegativeValues = new Dictionary<int, float>();
        var measuredHighNegativeValues = new Dictionary<int, float>();

        var inputMeasurementStages = CreateMeasurmentStagesFromUserData();
        var writeCoefficientsAction = new Action(WriteAdcCoifficients);

        // Before any measurement, the input is switched to sensor type 1 and analog mode 0.
        var allStages = new List<(Action Stage, string Message, int Channel)>
        {
            (WriteInputSensorType(1), string.Empty, channel),
            (WriteAnalogSensorMode(0), string.Empty, channel),
        };
        allStages.AddRange(inputMeasurementStages);
        // The coefficient write is tagged with `int.MaxValue` instead of the channel. It must stay
        // last, because it needs every reading taken by the earlier stages.
        allStages.Add((writeCoefficientsAction, string.Empty, int.MaxValue));

        return allStages;

        // Runs only when the final stage executes. Four calculators each pair a reference list
        // with one dictionary of readings, and each result goes to the coefficient slot for its
        // range (0 low, 1 high) and polarity.
        void WriteAdcCoifficients()
        {
            var coefLowerPositiveIndexer = new CdmCoefficientIndexCalculator(channel, 0, CdmVoltagePolarity.Positive);
            var coefLowerNegativeIndexer = new CdmCoefficientIndexCalculator(channel, 0, CdmVoltagePolarity.Negative);
            var coefHigherPositiveIndexer = new CdmCoefficientIndexCalculator(channel, 1, CdmVoltagePolarity.Positive);
            var coefHigherNegativeIndexer = new CdmCoefficientIndexCalculator(channel, 1, CdmVoltagePolarity.Negative);
            // For input [a,b,c,d,e,f], the low-range calculators get [a,b,c] and the high-range
            // ones get [d,e,f]. Any value past the sixth also goes to the high range.
            var calculator = new CdmRangeCoefficientCalculation(userInput.Take(3).ToList(),
                measuredLowPositiveValues);
            var calculator1 = new CdmRangeCoefficientCalculation(userInput.Take(3).ToList(),
                measuredLowNegativeValues);
            var calculator2 = new CdmRangeCoefficientCalculation(userInput.Skip(3).ToList(),
                measuredHighPositiveValues);
            var calculator3 = new CdmRangeCoefficientCalculation(userInput.Skip(3).ToList(),
                measuredHighNegativeValues);
            // Each key/value pair from `Calculate` becomes a float `Parameter` at the calculator's
            // index, with the value text formatted by `ToString()` in the current culture.
            var parameterArray = calculator.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefLowerPositiveIndexer.Index)
            {
                Value = p.Value.ToString()
            }).ToArray();
            var parameterArray1 = calculator1.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefLowerNegativeIndexer.Index)
            {
                Value = p.Value.ToString()
            }).ToArray();
            var parameterArray2 = calculator2.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefHigherPositiveIndexer.Index)
            {
                Value = p.Value.ToString()
            }).ToArray();
            var parameterArray3 = calculator3.Calculate().Select(p => new Parameter(p.Key, typeof(float), coefHigherNegativeIndexer.Index)
            {
                Value = p.Value.ToString()
            }).ToArray();
            // All four parameter sets are written in a single call. A false result for any of them
            // aborts with an exception, so the caller can retry.
            var anyFailed = _communication.OpenAndWrite(parameterArray.Concat(parameterArray1).Concat(parameterArray2).Concat(parameterArray3)).Any(r => !r);
            if (anyFailed)
                throw new InvalidOperationException(Properties.Resources.Calibration_CannotWriteMultipleParametersRetry);
        }

        // Iterator method. `AddRange` enumerates it immediately, so `userInput[0..5]` is read when
        // `CreateSteps` runs, while the measurements themselves happen only when each returned
        // action is invoked.
        IEnumerable<(Action Stage, string Message, int Channel)> CreateMeasurmentStagesFromUserData()
        {
            var measureLowRangeLowPositive = Measure(measurePositiveVoltageStep, measuredLowPositiveValues, 0);
            var measureMidRangeLowPositive = Measure(measurePositiveVoltageStep, measuredLowPositiveValues, 1);
            var measureMaxRangeLowPositive = Measure(measurePositiveVoltageStep, measuredLowPositiveValues, 2);
            var measureLowRangeLowNegative = Measure(measureNegativeVoltageStep, measuredLowNegativeValues, 0);
            var measureMidRangeLowNegative = Measure(measureNegativeVoltageStep, measuredLowNegativeValues, 1);
            var measureMaxRangeLowNegative = Measure(measureNegativeVoltageStep, measuredLowNegativeValues, 2);
            var measureLowRangeHighPositive = Measure(measurePositiveVoltageStep, measuredHighPositiveValues, 0);
            var measureMidRangeHighPositive = Measure(measurePositiveVoltageStep, measuredHighPositiveValues, 1);
            var measureMaxRangeHighPositive = Measure(measurePositiveVoltageStep, measuredHighPositiveValues, 2);
            var measureLowRangeHighNegative = Measure(measureNegativeVoltageStep, measuredHighNegativeValues, 0);
            var measureMidRangeHighNegative = Measure(measureNegativeVoltageStep, measuredHighNegativeValues, 1);
            var measureMaxRangeHighNegative = Measure(measureNegativeVoltageStep, measuredHighNegativeValues, 2);
            // Each stage measures the same reference point at both polarities. Stage N uses point
            // N−1 for stages 1–3 (low dictionaries) and point N−4 for stages 4–6 (high
            // dictionaries).
            var testFirst = new Action(() =>
            {               
                measureLowRangeLowPositive();
                measureLowRangeLowNegative();
            });
            var testSecond = new Action(() =>
            {
                measureMidRangeLowPositive();
                measureMidRangeLowNegative();
            });
            var testThird = new Action(() =>
            {
                measureMaxRangeLowPositive();
                measureMaxRangeLowNegative();
            });
            var testFourth = new Action(() =>
            {
                measureLowRangeHighPositive();
                measureLowRangeHighNegative();
            });
            var testFifth = new Action(() =>
            {
                measureMidRangeHighPositive();
                measureMidRangeHighNegative();
            });
            var testSixth = new Action(() =>
            {
                measureMaxRangeHighPositive();
                measureMaxRangeHighNegative();
            });
            // Messages show a one-based channel number: channel 0 is displayed as 1, together with
            // the reference value the user must apply.
            yield return (testFirst, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[0]), channel);
            yield return (testSecond, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel +1, userInput[1]), channel);
            yield return (testThird, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[2]), channel);
            yield return (testFourth, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[3]), channel);
            yield return (testFifth, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[4]), channel);
            yield return (testSixth, string.Format(Properties.Resources.Calibration_MeasureCdmUserStep, channel + 1, userInput[5]), channel);
        }
    }
}
