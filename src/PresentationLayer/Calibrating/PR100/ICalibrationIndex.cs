/*
 * Exposes the integer Index of a calibration item.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100
{
    internal interface ICalibrationIndex
    {
        int Index { get; }
    }
}
