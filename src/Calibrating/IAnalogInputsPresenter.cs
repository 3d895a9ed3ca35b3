/*
 * Presenter for analog input calibration settings: signal points, time filter, sensor type,
 * channels and an additional resistor value, with a TypeSensorChanged event. Device-facing calls
 * are PrepareToCalibrating and RestoreDeviceParameters, the latter taking an isCanceled flag;
 * Apply and ResetModel act on the settings.
 */
using System;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Calibrating.PR200;

namespace ProgramRelayFBD.Calibrating;

public interface IAnalogInputsPresenter
{
    string MaxSignal { get; set; }
    string MidSignal { get; set; }
    string MinSignal { get; set; }
    string TimeFilter { get; set; }
    EnumTypeSensor TypeSensor { get; set; }
    int[] Channels { set; get; }
    int AnalogueInputCount { get; }
    bool MeasuringMidPointEnabled { get; }
    bool MeasuringMinPointEnabled { get; }
    string Error { get; }
    Tuple<double, double> MinMaxFilterValues { get; }
    bool IsAdditionalResistorRequired { get; }
    string AdditionalResistorValue { get; set; }

    event EventHandler TypeSensorChanged;

    void PrepareToCalibrating(Device device);

    void RestoreDeviceParameters(Device device, bool isCanceled);

    IEnumerable<Parameter> GetParameterGroup(string name);

    /// <summary>
    /// Returns point values for whichever sensor type is passed, not only the current TypeSensor.
    /// </summary>
    IList<double> GetPointValues(EnumTypeSensor typeSensor);

    string GetCurrentUnit();

    IEnumerable<NListBoxItem> GetTypeSensorItems();

    void Apply();

    void ResetModel();
}
