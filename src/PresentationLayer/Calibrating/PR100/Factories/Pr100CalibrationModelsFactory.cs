/*
 * Supplies the default models offered for calibration: current, voltage and resistance, in that
 * order, each sized by the device's channel count. Each CalibrationPoint takes a label, a default
 * value, a RangeValidator, a tooltip and a final text. That final text is empty for current and
 * voltage and a range resource for resistance.
 */
using System.Collections.Generic;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Current;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Resistance;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Voltage;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories
{
	internal static class Pr100CalibrationModelsFactory
	{
		/// <summary>
		/// No CdmCalibrationModel is in this list.
		/// </summary>
		public static IEnumerable<ICalibrationModel> CreateModels(int totalChannelsCount)
		{
			return new List<ICalibrationModel>
			{
				CreateCurrentModel(totalChannelsCount),
				CreateVoltageModel(totalChannelsCount),
				CreateResistanceModel(totalChannelsCount),
			};
		}

		/// <summary>
		/// Three points, matching the three userInput entries the current and voltage steps factory
		/// reads. The defaults 5, 12 and 19 lie within 4–6, 10–14 and 18–20, and normalize to
		/// 0.0625, 0.5 and 0.9375. The tooltip numbers repeat the validator bounds, so both must
		/// change together.
		/// </summary>
		private static ICalibrationModel CreateCurrentModel(int totalChannelsCount)
		{
			return new CurrentCalibrationModel(
				new List<CalibrationPoint>
				{
					new CalibrationPoint(
						string.Format(Resources.Calibration_MinPointUnitTemplate, Resources.AmpereMilliUnit),
						5f,
						new RangeValidator(4f, 6f),
						string.Format(Resources.Calibration_MinPointTooltipWithRange, 4, 6, Resources.AmpereMilliUnit),
						string.Empty),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MidPointUnitTemplate, Resources.AmpereMilliUnit),
						12f,
						new RangeValidator(10f, 14f),
						string.Format(Resources.Calibration_MidPointTooltipWithRange, 10, 14, Resources.AmpereMilliUnit),
						string.Empty),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MaxPointUnitTemplate, Resources.AmpereMilliUnit),
						19f,
						new RangeValidator(18f, 20f),
						string.Format(Resources.Calibration_MaxPointTooltipWithRange, 18, 20, Resources.AmpereMilliUnit),
						string.Empty),
				},
				totalChannelsCount);
		}

		/// <summary>
		/// The voltage defaults 1, 5 and 9 lie within 0.1–1.5, 4.5–5.5 and 8.5–10; the tooltip
		/// arguments again repeat those bounds.
		/// </summary>
		private static ICalibrationModel CreateVoltageModel(int totalChannelsCount)
		{
			return new VoltageCalibrationModel(
				new List<CalibrationPoint>
				{
					new CalibrationPoint(
						string.Format(Resources.Calibration_MinPointUnitTemplate, Resources.VoltUnit),
						1f,
						new RangeValidator(0.1f, 1.5f),
						string.Format(Resources.Calibration_MinPointTooltipWithRange, 0.1f, 1.5f, Resources.VoltUnit),
						string.Empty),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MidPointUnitTemplate, Resources.VoltUnit),
						5f,
						new RangeValidator(4.5f, 5.5f),
						string.Format(Resources.Calibration_MidPointTooltipWithRange, 4.5f, 5.5f, Resources.VoltUnit),
						string.Empty),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MaxPointUnitTemplate, Resources.VoltUnit),
						9f,
						new RangeValidator(8.5f, 10f),
						string.Format(Resources.Calibration_MaxPointTooltipWithRange, 8.5f, 10f, Resources.VoltUnit),
						string.Empty),
				},
				totalChannelsCount);
		}

		/// <summary>
		/// Six points, two per resistance range, with the last argument set to the min, mid or max
		/// range resource. Within each range the first point uses the min-point label and the
		/// second the max-point label. The bounds do not overlap: 1–1450, 1550–3000, 5000–14500,
		/// 15000–25000, 50000–60000 and 100000–300000. The last default, 300000, equals its upper
		/// bound.
		/// </summary>
		private static ICalibrationModel CreateResistanceModel(int totalChannelsCount)
		{
			return new ResistanceCalibrationModel(
				new List<CalibrationPoint>
				{
					new CalibrationPoint(
						string.Format(Resources.Calibration_MinPointUnitTemplate, Resources.OhmUnit),
						100f,
						new RangeValidator(1f, 1450f),
						string.Format(Resources.Calibration_MinPointTooltipWithRange, 1, 1450, Resources.OhmUnit),
						Resources.Calibration_ResistanceRangeMin),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MaxPointUnitTemplate, Resources.OhmUnit),
						2700f,
						new RangeValidator(1550f, 3000f),
						string.Format(Resources.Calibration_MaxPointTooltipWithRange, 1550, 3000, Resources.OhmUnit),
						Resources.Calibration_ResistanceRangeMin),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MinPointUnitTemplate, Resources.OhmUnit),
						5600f,
						new RangeValidator(5000f, 14500f),
						string.Format(Resources.Calibration_MinPointTooltipWithRange, 5000, 14500, Resources.OhmUnit),
						Resources.Calibration_ResistanceRangeMid),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MaxPointUnitTemplate, Resources.OhmUnit),
						24000f,
						new RangeValidator(15000f, 25000f),
						string.Format(Resources.Calibration_MaxPointTooltipWithRange, 15000, 25000, Resources.OhmUnit),
						Resources.Calibration_ResistanceRangeMid),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MinPointUnitTemplate, Resources.OhmUnit),
						51000f,
						new RangeValidator(50000f, 60000f),
						string.Format(Resources.Calibration_MinPointTooltipWithRange, 50000, 60000, Resources.OhmUnit),
						Resources.Calibration_ResistanceRangeMax),
					new CalibrationPoint(
						string.Format(Resources.Calibration_MaxPointUnitTemplate, Resources.OhmUnit),
						300000f,
						new RangeValidator(100000f, 300000f),
						string.Format(Resources.Calibration_MaxPointTooltipWithRange, 100000, 300000, Resources.OhmUnit),
						Resources.Calibration_ResistanceRangeMax),
				},
				totalChannelsCount);
		}
	}
}
