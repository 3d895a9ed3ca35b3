/*
 * Output calibration settings that add a per-type maximum value, default calibration point groups,
 * an output delay, and calibration points A and B.
 */
using ProgramRelayFBD.Calibrating.PRMx3;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3
{
    public interface IPrmOutputsCalibrationSettings:IPrmCalibrationSettings
    {
        double MaxValue(CalibrationOutputType type);
        CalibrationValueGroup OutputsCalibrationPointsDefaultValues(CalibrationOutputType type);
        int OutputDelay { get; }
        double CalibrationPointA { get; }
        double CalibrationPointB { get;  }
    }
}
