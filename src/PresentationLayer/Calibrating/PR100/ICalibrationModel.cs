/*
 * Calibration model giving its points, total channel count, selected channels, and a settable
 * filter time along with filter minimum and maximum values.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100
{
    public interface ICalibrationModel
    {
        IEnumerable<CalibrationPoint> CalibrationPoints { get; }
        IEnumerable<int> SelectedChannels { get;set; }
        int TotalChannelsCount { get; }
        float FilterTime { get; set; }
        float FilterMaxValue { get; }
        float FilterMinValue { get; }

    }
}
