/*
 * Extends the analog-input model with an editable additional resistance, initialised from the
 * settings' default, which PRM3InputsSettings sets to 49.9.
 */
using ProgramRelayFBD.Calibrating.PR200.Models;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

public sealed class PrmAnalogInputsModel : AnalogInputsModel
{
    public PrmAnalogInputsModel(CalibratingDataModel calibratingData, IPrmInputsCalibrationSettings settings) : base(calibratingData)
    {
        AdditionalResistanseValue = settings.AdditionalResistorDefaultValue;
    }

    public double AdditionalResistanseValue { get; set; }
}
