/*
 * Selection step of a calibration wizard: prepares analog input or output calibration on a device,
 * reads and writes Pou parameters, and supplies wizard pages for inputs, outputs and extended
 * steps, the extended pages taking a step-forward callback.
 */
using System;
using System.Collections.Generic;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Calibrating;

public interface IElementSelectionPresenter
{
    void PrepareAnalogInputsCalibrating(Device device);
    void PrepareAnalogOutputsCalibrating(Device device);

    IList<IWizardPage> GetInputsPages();
    void ReadPouParameters(Device device);
    IEnumerable<IWizardPage> GetExtendedPages(Action stepForwardCallback);

    void WritePouParameters(Device device);
    IEnumerable<Parameter> GetPouParameters();

    IEnumerable<IWizardPage> GetOutputPages();

    string AdditionalInfo { get; }
}
