/*
 * Builds the five-step sequence for one current or voltage channel. It sets the input sensor type,
 * takes three measurements at user-given points, then computes and writes the AdC.A, AdC.B and
 * AdC.C coefficients. Subclasses supply the sensor type, prompt text and value scaling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories
{
	internal abstract class CurrentAndVoltageCalibrationStepsFactory
		: CalibrationStepsFactory
	{
		/// <summary>
		/// Maps each channel to the index its coefficients are written at; CalibratorFactory passes
		/// one map to every channel's factory.
		/// </summary>
		private readonly Dictionary<int, ICalibrationIndex> _channelToIndex;

		protected abstract string UserActionMessageTemplate { get; }

		protected abstract int SensorType { get; }

		public CurrentAndVoltageCalibrationStepsFactory(
			float filterTime,
			int channelsCount,
			int channel,
			IParametersCommunication communication,
			Dictionary<int, ICalibrationIndex> channelToIndex)
			: base(
				filterTime,
				channelsCount,
				channel,
				communication)
		{
			_channelToIndex = channelToIndex
				?? throw new ArgumentNullException(nameof(channelToIndex));
		}

		public override IEnumerable<(Action Step, string Name, int ProgressValue)> CreateSteps(
			int channel,
			List<float> userInput,
			IInputIndexer indexer)
		{
			// measured is handed to all three Measure calls and to the calculation, linking the
			// measurement steps to the write step. userInput must hold at least three values, or
			// indexing throws ArgumentOutOfRangeException while the steps are built.
			var measured = new Dictionary<int, float>();

			var measurement = new CalibrationMeasurmentStep(
				_filterParameter,
				indexer,
				_communication);

			var measure1 = Measure(
				measurement,
				userInput[0],
				measured,
				calibrationMeasureIndex: 0);

			var measure2 = Measure(
				measurement,
				userInput[1],
				measured,
				calibrationMeasureIndex: 1);

			var measure3 = Measure(
				measurement,
				userInput[2],
				measured,
				calibrationMeasureIndex: 2);

			// User values are scaled by Normalize first, for example 12 becomes 0.5 in the current
			// subclass.
			var calculation = new CurrentAndVoltageCoefficientCalculation(
				new ReadOnlyCollection<float>(
					userInput
						.Select(i => Normalize(i))
						.ToList()),
				measured);

			// Calculate runs only when this action is invoked, so it sees whatever measured holds
			// at that moment rather than at build time.
			var actionWrite = new Action(() =>
			{
				var finalValues = calculation.Calculate();

				var parameterA = new Parameter(
					"AdC.A",
					typeof(float),
					_channelToIndex[channel].Index)
				{
					Value = finalValues["AdC.A"].ToString(),
				};

				var parameterB = new Parameter(
					"AdC.B",
					typeof(float),
					_channelToIndex[channel].Index)
				{
					Value = finalValues["AdC.B"].ToString(),
				};

				var parameterC = new Parameter(
					"AdC.C",
					typeof(float),
					_channelToIndex[channel].Index)
				{
					Value = finalValues["AdC.C"].ToString(),
				};

				// ToList reads every write result before the check, and any false result throws.
				var writeResults = _communication.OpenAndWrite(new List<Parameter>
					{
						parameterA,
						parameterB,
						parameterC,
					})
					.ToList();

				if (writeResults.Any(r => !r))
				{
					throw new InvalidOperationException(Resources.Calibration_CannotWriteMultipleParametersRetry);
				}
			});

			// Prompts show channel + 1, so channel 0 is shown as 1. The tuple element names differ
			// from the declared return type, but only their positions matter.
			return new List<(Action Action, string UserInput, int Channel)>
			{
				(WriteInputSensorType(SensorType), string.Empty, channel),
				(measure1, string.Format(UserActionMessageTemplate, channel + 1, userInput[0]), channel),
				(measure2, string.Format(UserActionMessageTemplate, channel + 1, userInput[1]), channel),
				(measure3, string.Format(UserActionMessageTemplate, channel + 1, userInput[2]), channel),
				(actionWrite, string.Empty, int.MaxValue),
			};
		}
	}
}
