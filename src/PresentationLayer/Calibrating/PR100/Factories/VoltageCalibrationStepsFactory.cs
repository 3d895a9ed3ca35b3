using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories
{
	/// <summary>
	/// Three-point calibration of a 0-10 V voltage input.
	/// </summary>
	internal class VoltageCalibrationStepsFactory : CurrentAndVoltageCalibrationStepsFactory
	{
		public VoltageCalibrationStepsFactory(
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
			Resources.Calibration_MeasureVoltageUserStep;

		protected override string ErrorMessageTemplate =>
			Resources.Calibration_MeasurementVoltageValidationMessage;

		protected override int SensorType => (int)EnumTypeSensor.Voltage;

		/// <summary>
		/// Maps the 0-10 V range onto 0..1. For example, 5 V gives 0.5.
		/// </summary>
		protected override float Normalize(float userInput) =>
			userInput / 10;

		/// <summary>
		/// Inverse of Normalize: 0.5 gives 5 V.
		/// </summary>
		protected override float Denormalize(float measured) =>
			measured * 10;
	}
}
