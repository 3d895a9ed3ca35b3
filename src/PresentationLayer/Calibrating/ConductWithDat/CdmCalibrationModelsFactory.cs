using System.Collections.Generic;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat;

/// <summary>
/// The calibration model of conductivity inputs: three reference resistances, in kilohms, for the
/// lower range and three for the higher range, in the order the CDM steps factory reads them.
/// </summary>
internal static class CdmCalibrationModelsFactory
{
    public static IEnumerable<ICalibrationModel> CreateModels(int calibrationChannelsCount, int totalChannels)
    {
        return new List<ICalibrationModel>
        {
            new CdmCalibrationModel(
                new List<CalibrationPoint>
                {
                    CreatePoint(Resources.Calibration_MinPointUnitTemplate, Resources.Calibration_MinPointTooltipWithRange, 1f, 0.1f, 100f, Resources.Calibration_CdmLowerRange),
                    CreatePoint(Resources.Calibration_MidPointUnitTemplate, Resources.Calibration_MidPointTooltipWithRange, 10f, 0.1f, 100f, Resources.Calibration_CdmLowerRange),
                    CreatePoint(Resources.Calibration_MaxPointUnitTemplate, Resources.Calibration_MaxPointTooltipWithRange, 50f, 0.1f, 100f, Resources.Calibration_CdmLowerRange),
                    CreatePoint(Resources.Calibration_MinPointUnitTemplate, Resources.Calibration_MinPointTooltipWithRange, 100f, 10f, 10000f, Resources.Calibration_CdmHigherRange),
                    CreatePoint(Resources.Calibration_MidPointUnitTemplate, Resources.Calibration_MidPointTooltipWithRange, 1000f, 10f, 10000f, Resources.Calibration_CdmHigherRange),
                    CreatePoint(Resources.Calibration_MaxPointUnitTemplate, Resources.Calibration_MaxPointTooltipWithRange, 5000f, 10f, 10000f, Resources.Calibration_CdmHigherRange),
                },
                calibrationChannelsCount,
                totalChannels),
        };
    }

    private static CalibrationPoint CreatePoint(string descriptionTemplate, string tooltipTemplate, float value, float minValue, float maxValue, string groupName)
    {
        return new CalibrationPoint(
            string.Format(descriptionTemplate, Resources.KOhmUnit),
            value,
            new RangeValidator(minValue, maxValue),
            string.Format(tooltipTemplate, minValue, maxValue, Resources.KOhmUnit),
            groupName);
    }
}
