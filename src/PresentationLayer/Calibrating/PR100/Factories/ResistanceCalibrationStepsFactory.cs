using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Resistance;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories
{
	/// <summary>
	/// Calibration of a resistance input over its three ranges: each range is switched on and
	/// measured at two reference points, then AdC.d and AdC.E of every range are recalculated from
	/// the coefficients the device holds and written back.
	/// </summary>
	internal class ResistanceCalibrationStepsFactory : CalibrationStepsFactory
	{
		/// <summary>
		/// Reference points per range; userInput holds them range after range.
		/// </summary>
		private const int PointsPerRange = 2;

		private const int RangesCount = 3;

		public ResistanceCalibrationStepsFactory(
			float filterTime,
			int channelsCount,
			int channel,
			IParametersCommunication communication)
			: base(
				filterTime,
				channelsCount,
				channel,
				communication)
		{
			// void
		}

		protected override string ErrorMessageTemplate =>
			Resources.Calibration_MeasurementResistanceValidationMessage;

		/// <summary>
		/// userInput must hold six values: two per range, lowest range first. Measurement i is
		/// stored under index i, which is where the range calculators read it.
		/// </summary>
		public override IEnumerable<(Action Step, string Name, int ProgressValue)> CreateSteps(
			int channel,
			List<float> userInput,
			IInputIndexer indexer)
		{
			var measured = new Dictionary<int, float>();
			var measurement = new CalibrationMeasurmentStep(
				_filterParameter,
				indexer,
				_communication);

			var steps = new List<(Action Step, string Name, int ProgressValue)>
			{
				(WriteInputSensorType((int)EnumTypeSensor.Resistance), string.Empty, channel),
			};

			for (var range = 0; range < RangesCount; range++)
			{
				steps.Add((WriteAnalogSensorMode(range), string.Empty, channel));
				for (var point = range * PointsPerRange; point < (range + 1) * PointsPerRange; point++)
				{
					steps.Add((
						Measure(measurement, userInput[point], measured, point),
						string.Format(Resources.Calibration_MeasureResistanceUserStep, channel + 1, userInput[point]),
						channel));
				}
			}

			// The coefficients the measurements were scaled with are read only when this step
			// runs, after every measurement and before anything is written.
			steps.Add((() => WriteCoefficients(channel, userInput, measured), string.Empty, int.MaxValue));

			return steps;
		}

		private void WriteCoefficients(int channel, List<float> userInput, Dictionary<int, float> measured)
		{
			var parameters = new List<Parameter>();
			for (var range = 0; range < RangesCount; range++)
			{
				var index = new ResistanceIndexCalculator(channel, range).Index;
				var original = ReadCoefficients(index);
				var rangeInput = new ReadOnlyCollection<float>(
					userInput.Skip(range * PointsPerRange).Take(PointsPerRange).ToList());
				ICoefficientCalculation calculation = range switch
				{
					0 => new ResistanceCoefficientCalculatorMinRange(original, rangeInput, measured),
					1 => new ResistanceCoefficientCalculatorMidRange(original, rangeInput, measured),
					_ => new ResistanceCoefficientCalculationMaxRange(original, rangeInput, measured),
				};

				parameters.AddRange(calculation.Calculate().Select(c => new Parameter(c.Key, typeof(float), index)
				{
					Value = c.Value.ToString(),
				}));
			}

			// Every parameter is written before the results are checked.
			if (_communication.OpenAndWrite(parameters).ToList().Any(r => !r))
			{
				throw new CalibrationException(Resources.Calibration_CannotWriteMultipleParametersRetry);
			}
		}

		private Dictionary<string, float> ReadCoefficients(int index)
		{
			var parameters = new[]
			{
				new Parameter("AdC.d", typeof(float), index),
				new Parameter("AdC.E", typeof(float), index),
			};
			if (!_communication.OpenAndRead(parameters))
			{
				throw new CalibrationException(Resources.Calibration_CannotReadMultipleParametersRetry);
			}

			return parameters.ToDictionary(p => p.Name, p => float.Parse(p.Value));
		}
	}
}
