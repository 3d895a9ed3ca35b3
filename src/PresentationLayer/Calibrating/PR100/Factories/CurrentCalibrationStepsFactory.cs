/*
 * Current variant: sensor type 11, current prompt and message texts, and a linear map between 4–20
 * mA and 0–1.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories
{
	internal class CurrentCalibrationStepsFactory : CurrentAndVoltageCalibrationStepsFactory
	{
		public CurrentCalibrationStepsFactory(
			float filterTime,
			int channelsCount,
			int channel,
			IParametersCommunication communication,
			Dictionary<int, ICalibrationIndex> channelToIndex)
			: base(
				filterTime,
				channelsCount,
				channel,
				communication,
				channelToIndex)
		{
			// void
		}

		protected override string UserActionMessageTemplate =>
			Resources.Calibration_MeasureCurrentUserStep;

		protected override string ErrorMessageTemplate =>
			Resources.Calibration_MeasurementCurrentValidationMessage;

		protected override int SensorType => 11;

		/// <summary>
		/// Example: 4 gives 0, 12 gives 0.5, 20 gives 1.
		/// </summary>
		protected override float Normalize(float userInput) =>
			(userInput - 4) / 16;

		protected override float Denormalize(float measured)
		{
			// Zero, negative and NaN measurements all return 0 rather than 4; otherwise 0.5 gives
			// 12.
			if (!(measured > 0))
			{
				return 0;
			}

			return (measured * 16) + 4;
		}
	}
}
