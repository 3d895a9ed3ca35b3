/*
 * Presenter for the calibration point settings of a named sensor; it lists the points, creates the
 * following wizard pages and prepares calibration.
 */
using Owen.ExternalInterfaces;
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    public interface ICalibrationPointsSettingsPresenter
    {
        string SensorName { get; }
        IEnumerable<CalibrationPoint> CalibrationPoints { get; }
        IEnumerable<IWizardPage> CreateFollowingPages();
        void PrepareToCalibrate();
    }
}
