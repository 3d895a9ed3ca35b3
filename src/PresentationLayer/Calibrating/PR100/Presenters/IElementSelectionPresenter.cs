/*
 * Presenter for choosing what to calibrate that builds wizard pages for input type selection,
 * extended steps and outputs. It also reads and writes Pou parameters on a Device, prepares analog
 * output calibration, and disables or enables logic.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PRMx3;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    public interface IElementSelectionPresenter
    {
        IWizardPage CreateInputCalibrationTypeSelection();
        IEnumerable<IWizardPage> GetExtendedPages(Action p);
        IEnumerable<IWizardPage> GetOutputPages();
        IEnumerable<Parameter> GetPouParameters();
        void PrepareAnalogOutputsCalibrating(Device device);
        void ReadPouParameters(Device device);
        void WritePouParameters(Device device);
        void DisableLogic();
        void EnableLogic();
    }
}
