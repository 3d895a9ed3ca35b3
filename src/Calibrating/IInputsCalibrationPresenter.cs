/*
 * Runs input calibration measurement on a device within a wizard and task dialog, with stop and
 * cancel signaling, displayed text, time filter reset and parameter restore.
 */
using System.Threading.Tasks;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Calibrating;

public interface IInputsCalibrationPresenter
{
    void SetStopSignal();
    void ResetCancelEvent();
    string GetDisplayedText();
    void RestoreDeviceParameters(Device device, bool isCanceled);
    Task PerformMeasurement(IWizard wizard, NTaskDialog dlg, Device device);
    void ResetTimeFilter();
}
