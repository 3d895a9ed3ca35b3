/*
 * Input calibration kinds with explicit values 0, 1 and 2.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3
{
    public enum CalibrationInputType
    {
        Voltage = 0,
        Current = 1,
        Resistance = 2
    }
}
