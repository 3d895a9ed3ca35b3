/*
 * Presents the settings page for calibrating analog inputs: it shows model values to the view as
 * strings, checks edits and parses them back into the model, and writes the chosen settings to a
 * device before calibration. Each string setter runs the validator registered under its property
 * name in the constructor, and most of them store a value only when that check passes. Commas are
 * replaced with the invariant decimal separator before parsing, so "0,5" and "0.5" both give 0.5.
 * MaxSignal is kept as text until Apply converts it into the model. PrepareToCalibrating writes
 * dEb and then the filter and sensor-type parameters for each selected channel, and
 * RestoreDeviceParameters writes dEb again afterwards.
 */
namespace ProgramRelayFBD.Calibrating.PRMx3;

using Nevron.UI.WinForm.Controls;
using PresentationLayer.Calibrating.PRMx3;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;
using System;
using System.Globalization;
using System.Collections.Generic;
using PR200.Models;
using Properties;

public sealed class AnalogInputsPresenter : BaseCalibrationPresenter, IAnalogInputsPresenter
{
    private readonly PrmAnalogInputsModel _model;
    private readonly CalibratingDataModel _calibratingData;
    private readonly IPrmInputsCalibrationSettings _settings;
    /// <summary>
    /// Text typed for the maximum point; the model's MaxSignal changes only when Apply parses this
    /// text.
    /// </summary>
    string _maxSignal;

    /// <summary>
    /// Raised only after the sensor type has actually changed and both property notifications have
    /// been sent.
    /// </summary>
    public event EventHandler TypeSensorChanged;

    public bool MeasuringMidPointEnabled => false;

    public bool MeasuringMinPointEnabled => false;

    public int[] Channels
    {
        get => _model.Channels;
        set => _model.Channels = value;
    }

    public EnumTypeSensor TypeSensor
    {
        get => _model.TypeSensor;
        set
        {
            // Assigning the current sensor type again returns early, so the view gets no
            // notifications and TypeSensorChanged is not raised.
            if (Equals(_model.TypeSensor, value))
                return;
            _model.TypeSensor = value;
            OnPropertyChanged(nameof(TypeSensor));
            // IsAdditionalResistorRequired is derived from the sensor type, so the view is told to
            // read it again as well.
            OnPropertyChanged(nameof(IsAdditionalResistorRequired));
            TypeSensorChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Taken from the device description each time it is read; it is not cached.
    /// </summary>
    public int AnalogueInputCount => _model.GetDeviceDescription().GetAnalogInputCount();

    public string TimeFilter
    {
        // Shown in the current UI culture. The setter accepts a comma or a dot, so the text
        // round-trips in comma-decimal cultures too.
        get => _model.TimeFilter.ToString(CultureInfo.CurrentUICulture);
        set
        {
            if (!Validate(value, nameof(TimeFilter)))
                return;
            // Example: "2,5" becomes "2.5" and is parsed with the invariant culture to 2.5. This
            // line is reached only after ValidateFilter has accepted the text.
            _model.TimeFilter = Convert.ToDouble(value.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),CultureInfo.InvariantCulture);
            OnPropertyChanged(nameof(TimeFilter));
        }
    }

    public string MinSignal
    {
        get => _model.MinSignal.ToString(CultureInfo.CurrentUICulture);
        set
        {
            if (!Validate(value, nameof(MinSignal)))
                return;
            _model.MinSignal =
                Convert.ToDouble(value.Replace(",",CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),CultureInfo.InvariantCulture);
            OnPropertyChanged(nameof(MinSignal));
        }
    }

    public string MidSignal
    {
        get => _model.MidSignal.ToString(CultureInfo.CurrentUICulture);
        set
        {
            if (!Validate(value, nameof(MidSignal)))
                return;
            _model.MidSignal =
                Convert.ToDouble(value.Replace(",",CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),CultureInfo.InvariantCulture);
            OnPropertyChanged(nameof(MidSignal));
        }
    }

    public string MaxSignal
    {
        get => _maxSignal;
        set
        {
            // The text is stored and the change notified whatever Validate returns. Parsing into
            // the model happens later, in Apply.
            Validate(value, nameof(MaxSignal));
            _maxSignal = value;
            OnPropertyChanged(nameof(MaxSignal));
        }
    }

    public string AdditionalResistorValue
    {
        get => _model.AdditionalResistanseValue.ToString(CultureInfo.CurrentUICulture);
        set
        {
            if (!Validate(value, nameof(AdditionalResistorValue)))
                return;
            // The validator has already checked that the text parses and is inside the resistor
            // range, so this parse sees only numeric text.
            _model.AdditionalResistanseValue = double.Parse(
                value.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),
                CultureInfo.InvariantCulture);
            OnPropertyChanged(nameof(AdditionalResistorValue));
        }
    }

    public AnalogInputsPresenter(PrmAnalogInputsModel model,
        CalibratingDataModel calibratingDataModel,
        IPrmInputsCalibrationSettings settings)
    {
        _model = model;
        _calibratingData = calibratingDataModel;
        _settings = settings;
        // Formatted with the invariant culture, so the first text uses a dot. Apply accepts either
        // separator.
        _maxSignal = model.MaxSignal.ToString(CultureInfo.InvariantCulture);

        // The per-sensor default filter is assigned through the public setter, so it goes through
        // the same parse path as user input.
        TimeFilter = settings.DefaultFilterValue(_model.TypeSensor).ToString(CultureInfo.CurrentUICulture);

        // Keys must match the nameof arguments that the setters pass to Validate, or that property
        // gets no check.
        AddValidator(nameof(MaxSignal), ValidateMaxSignal);
        AddValidator(nameof(MidSignal), ValidateString);
        AddValidator(nameof(MinSignal), ValidateString);
        AddValidator(nameof(TimeFilter), ValidateFilter);
        AddValidator(nameof(AdditionalResistorValue), ValidateResistance);
    }

    /// <summary>
    /// Rejects null or non-numeric text with InputValueMustBeDouble. The value must also lie within
    /// the settings' resistor limits, both ends included. Otherwise the error text is formatted
    /// with the type name "Double", the two limits and the resistance caption.
    /// </summary>
    private ValidationResult ValidateResistance(object o)
    {
        if (o == null)
            return new ValidationResult(false, Resources.InputValueMustBeDouble);
        var sensor = _model.TypeSensor;
        if (
            !double.TryParse(
                o.ToString().Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),
                NumberStyles.Any, CultureInfo.InvariantCulture,
                out var val))
            return new ValidationResult(false, Resources.InputValueMustBeDouble);
        if (val < _settings.AdditionalResistorMinValue || val > _settings.AdditionalResistorMaxValue)
            return new ValidationResult(false,
                string.Format(Resources.ErrorValueOutOfRange, val.GetType().Name,
                    _settings.AdditionalResistorMinValue,
                    _settings.AdditionalResistorMaxValue,
                    Resources.AdditionalCalibrationResistance));
        return ValidationResult.Success;
    }

    /// <summary>
    /// Parse failure returns a result carrying the default maximum point (index 2 of
    /// GetPointValues) as the corrected value. Each sensor type has an inclusive range: current
    /// 0.015–0.019, resistance 320–380, voltage 0.03–0.048. For example, 0.017 passes for current
    /// and 0.02 fails. Success also carries the parsed value. Any other sensor type throws
    /// NotSupportedException.
    /// </summary>
    private ValidationResult ValidateMaxSignal(object o)
    {
        if (o == null)
            return new ValidationResult(false, Resources.InputValueMustBeDouble);
        var sensor = _model.TypeSensor;
        if (
            !double.TryParse(
                o.ToString().Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out var val))
            return new ValidationResultWithCorrectValue(false, GetPointValues(sensor)[2],
                Resources.InputValueMustBeDouble);

        switch (sensor)
        {
            case EnumTypeSensor.Current:
                if (val < 0.015 || val > 0.019)
                {
                    return new ValidationResult(false, Resources.PermissibleCurrentValueRange);
                }

                break;
            case EnumTypeSensor.Resistance:
                if (val < 320 || val > 380)
                {
                    return new ValidationResult(false, Resources.PermissibleResistanceValueRange);
                }

                break;
            case EnumTypeSensor.Voltage:
                if (val < 0.03 || val > 0.048)
                {
                    return new ValidationResult(false, Resources.PermissibleVoltageValueRange);
                }

                break;
            default:
                throw new NotSupportedException();
        }

        return new ValidationResultWithCorrectValue(true, val, null);
    }

    /// <summary>
    /// Checks only that the text parses as a double; it applies no range to the mid and min
    /// signals.
    /// </summary>
    private ValidationResult ValidateString(object o)
    {
        if (o == null)
            return new ValidationResult(false, Resources.InputValueMustBeDouble);
        if (!double.TryParse(
                o.ToString().Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out var val))
            return new ValidationResult(false, Resources.InputValueMustBeDouble);
        return ValidationResult.Success;
    }

    /// <summary>
    /// The limits come from the settings and include both ends. The message names the type of the
    /// model's TimeFilter property and uses String277 as its caption.
    /// </summary>
    private ValidationResult ValidateFilter(object o)
    {
        if (o == null)
            return new ValidationResult(false, Resources.InputValueMustBeDouble);
        if (!double.TryParse(
                o.ToString().Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out var val))
            return new ValidationResult(false, Resources.InputValueMustBeDouble);
        if (val < _settings.MinFilter || val > _settings.MaxFilter)
            return new ValidationResult(false,
                string.Format(Resources.ErrorValueOutOfRange, _model.TimeFilter.GetType().Name,
                    _settings.MinFilter,
                    _settings.MaxFilter, Resources.String277));
        return ValidationResult.Success;
    }

    /// <summary>
    /// Each item's Tag carries the enum value that the view assigns back to TypeSensor. Items come
    /// in the order resistance, current, voltage.
    /// </summary>
    public IEnumerable<NListBoxItem> GetTypeSensorItems()
    {
        yield return new NListBoxItem(Resources.SensorResistance0to400) {Tag = EnumTypeSensor.Resistance};
        yield return new NListBoxItem(Resources.String306) {Tag = EnumTypeSensor.Current};
        yield return new NListBoxItem(Resources.String151) {Tag = EnumTypeSensor.Voltage};
    }

    /// <summary>
    /// Применение настроек вкладки настроек
    /// </summary>
    public void Apply()
    {
        _model.MaxSignal =
            Convert.ToDouble(_maxSignal.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator)
                .Replace(".", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator), CultureInfo.InvariantCulture);
    }

    internal Dictionary<string, Parameter[]> GetParameterDictionary()
    {
        return _calibratingData.Parameters;
    }

    /// <summary>
    /// метод для установки входных аналоговых сигналов в соответствии с моделью
    /// </summary>
    public void PrepareToCalibrating(Device device)
    {
        var parameters = _calibratingData.Parameters;
        var selectedChannels = _model.Channels;
        // dEb is written and read back before any channel parameter. WriteParameter throws
        // InvalidOperationException if the device rejects the write.
        var dEb = new Parameter("dEb", typeof(byte)) {Value = "2"};
        WriteParameter(dEb, device);
        device.ReadParameter(dEb);
        // Both values are formatted once in the current culture and reused for every selected
        // channel.
        var filter = _model.TimeFilter.ToString(CultureInfo.CurrentCulture);
        var typeSensor = _settings.SignalTypeValue(_model.TypeSensor).ToString(CultureInfo.CurrentCulture);

        foreach (var i in selectedChannels)
        {
            // Each parameter name maps to an array indexed by channel number. A missing name or an
            // out-of-range channel throws before that channel is written.
            var p = parameters["f.tau"][i];
            p.Value = filter;
            WriteParameter(p, device);
            var tSensor = parameters["in-t"][i];
            tSensor.Value = typeSensor;
            WriteParameter(tSensor, device);
        }
    }

    public void RestoreDeviceParameters(Device device, bool isCanceled)
    {
        // Writes dEb as "3" when the calibration was canceled and "0" otherwise. A failed write
        // throws.
        var dEb = new Parameter("dEb", typeof(int), Resources.String150) {Value = isCanceled ? "3" : "0"};
        WriteParameter(dEb, device);
    }

    /// <summary>
    /// Получить группу параметров по наименованию группы согласно настройкам модели
    /// </summary>
    /// <param name="name">Наименование группы</param>
    /// <returns>Группа параметров</returns>
    public IEnumerable<Parameter> GetParameterGroup(string name)
    {
        return _model.GetParameterGroup(name);
    }

    /// <summary>
    /// Returns [min, mid, max], so index 2 is the maximum point that ValidateMaxSignal falls back
    /// to.
    /// </summary>
    public IList<double> GetPointValues(EnumTypeSensor typeSensor)
    {
        var set = _settings.InputCalibrationPointsDefaultValues(typeSensor);
        return new[] {set.PointMin, set.PointMid, set.PointMax};
    }

    public string GetCurrentUnit()
    {
        return Resources.CurrentUnit;
    }

    public void ResetModel()
    {
        // Both defaults go through the validating setters, formatted with the invariant culture so
        // the comma/dot handling parses them.
        TimeFilter = _settings.DefaultFilterValue(_model.TypeSensor).ToString(CultureInfo.InvariantCulture);
        AdditionalResistorValue = _settings.AdditionalResistorDefaultValue.ToString(CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// True only for current sensors; the view re-reads it whenever TypeSensor changes.
    /// </summary>
    public bool IsAdditionalResistorRequired => _model.TypeSensor == EnumTypeSensor.Current;
    /// <summary>
    /// Item1 is the lowest allowed filter value and Item2 the highest, the same limits
    /// ValidateFilter enforces.
    /// </summary>
    public Tuple<double, double> MinMaxFilterValues => new Tuple<double, double>(_settings.MinFilter, _settings.MaxFilter);
}
