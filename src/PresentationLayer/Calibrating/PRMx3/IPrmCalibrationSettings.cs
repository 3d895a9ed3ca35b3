/*
 * Base calibration settings giving the maximum channel number and the maximum type.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3
{
    public interface IPrmCalibrationSettings
    {
        int MaxChannelNumber { get; }
        int MaxType { get; }
        
    }
}
