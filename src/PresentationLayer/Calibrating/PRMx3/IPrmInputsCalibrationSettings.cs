
/*
 * Input calibration settings that add a filter range and defaults, maximum values, and an
 * additional resistor default and range. They also add a filter timeout, default calibration point
 * groups and signal type codes. Several lookups are overloaded to accept either a
 * CalibrationInputType or an EnumTypeSensor.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3
{
    public interface IPrmInputsCalibrationSettings:IPrmCalibrationSettings
    {
        double MinFilter { get; }
        double MaxFilter { get; }
        double DefaultFilterValue(EnumTypeSensor type);
        double MaxValue(CalibrationInputType type);
        double MaxValue(EnumTypeSensor type);
        double AdditionalResistorDefaultValue { get; }
        double AdditionalResistorMaxValue { get; }
        double AdditionalResistorMinValue { get; }
        double FilterTimeout { get; }
        CalibrationValueGroup InputCalibrationPointsDefaultValues(CalibrationInputType type);
        CalibrationValueGroup InputCalibrationPointsDefaultValues(EnumTypeSensor type);
        int SignalTypeValue(EnumTypeSensor typeSensor);
        int SignalTypeValue(CalibrationInputType typeSensor);
    }
}
