/*
 * Output calibration kinds with explicit values 0 and 1.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3
{
    public enum CalibrationOutputType
    {
        Voltage = 0,
        Current = 1
    }
}
