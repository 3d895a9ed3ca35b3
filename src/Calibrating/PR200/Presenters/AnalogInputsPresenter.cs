/*
 * Backs the analog-input setup step of the calibration wizard over an AnalogInputsModel that later
 * steps share. Text entered for the filter and the three signal points is checked by a validator
 * registered per property name, then parsed into the model. PrepareToCalibrating reads each
 * input's filter, sensor type, low and high limits and work mode from the device into the model's
 * arrays. It then writes the entered filter to the selected channels only. RestoreDeviceParameters
 * writes the saved filter, type and limits back. The class also supplies reference point values
 * per sensor type and list items for the sensor types the current device allows.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.Calibrating.PRMx3;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Owen.ProgrammableRelay.Attributes;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters
{
    public sealed class AnalogInputsPresenter : BaseCalibrationPresenter, IAnalogInputsPresenter
    {
        /// <summary>
        /// Value that ResetModel puts back into TimeFilter.
        /// </summary>
        internal const double DefaultTimeFilter = 1D;

        /// <summary>
        /// Inclusive lower bound checked in ValidateFilter and reported through MinMaxFilterValues,
        /// together with MaxTimeFilter.
        /// </summary>
        internal const double MinTimeFilter = 0D;

        internal const double MaxTimeFilter = 60D;

        /// <summary>
        /// Middle and top reference points that GetPointValues returns after a fixed first point;
        /// for current the three points are 5, 12 and 19.
        /// </summary>
        internal const double CurrentMidPointValue = 12D;

        internal const double CurrentMaxPointValue = 19D;

        internal const double VoltageMidPointValue = 5D;

        internal const double VoltageMaxPointValue = 9D;

        internal const double ResistanceMidPointValue = 1500D;

        internal const double ResistanceMaxPointValue = 3800D;

        /// <summary>
        /// Holds every value this presenter reads and writes; ElementSelectionPresenter hands the
        /// same instance to the other input calibration presenters.
        /// </summary>
        private readonly AnalogInputsModel _model;

        private readonly Device _device;

        public event EventHandler TypeSensorChanged;

        public bool MeasuringMidPointEnabled => true;

        public bool MeasuringMinPointEnabled => true;

        public int[] Channels
        {
            get { return _model.Channels; }
            set { _model.Channels = value; }
        }

        public EnumTypeSensor TypeSensor
        {
            get => _model.TypeSensor;
            set
            {
                // Returns early on an unchanged value, so assigning the same sensor type raises
                // neither PropertyChanged nor TypeSensorChanged.
                if (Equals(_model.TypeSensor, value)) return;

                _model.TypeSensor = value;
                OnPropertyChanged(nameof(TypeSensor));
                // Raised after the property notification, so handlers already see the new type in
                // the model.
                TypeSensorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int AnalogueInputCount
        {
            // Taken from the device description on every read, not cached.
            get { return _model.GetDeviceDescription().GetAnalogInputCount(); }
        }

        public string TimeFilter
        {
            get { return _model.TimeFilter.ToString(CultureInfo.CurrentUICulture); }
            set
            {
                // Runs the validator registered for this name in the constructor; on failure the
                // model keeps its previous value and no notification is raised.
                if (!Validate(value, nameof(TimeFilter))) return;

                // Replacing a comma with the invariant separator lets both "2,5" and "2.5" parse
                // as 2.5, whatever the UI culture that the getter formats with.
                _model.TimeFilter = Convert.ToDouble(value.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator), CultureInfo.InvariantCulture);
                OnPropertyChanged(nameof(TimeFilter));
            }
        }

        public string MinSignal
        {
            get { return _model.MinSignal.ToString(CultureInfo.CurrentUICulture); }
            set
            {
                if (!Validate(value, nameof(MinSignal))) return;

                _model.MinSignal = Convert.ToDouble(value.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator), CultureInfo.InvariantCulture);
                OnPropertyChanged(nameof(MinSignal));
            }
        }

        public string MidSignal
        {
            get { return _model.MidSignal.ToString(CultureInfo.CurrentUICulture); }
            set
            {
                if (!Validate(value, nameof(MidSignal))) return;

                _model.MidSignal = Convert.ToDouble(value.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator), CultureInfo.InvariantCulture);
                OnPropertyChanged(nameof(MidSignal));
            }
        }

        public string MaxSignal
        {
            get { return _model.MaxSignal.ToString(CultureInfo.CurrentUICulture); }
            set
            {
                if (!Validate(value, nameof(MaxSignal))) return;

                _model.MaxSignal = Convert.ToDouble(value.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator), CultureInfo.InvariantCulture);
                OnPropertyChanged( nameof(MaxSignal));
            }
        }

        /// <summary>
        /// Always shows fixed text and rejects writes; IsAdditionalResistorRequired is false for
        /// this presenter.
        /// </summary>
        public string AdditionalResistorValue
        {
            get
            {
                return Resources.DoNotUse;
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="AnalogInputsPresenter"/>.
        /// </summary>
        /// <param name="model">
        /// Модель.
        /// </param>
        /// <param name="device">
        /// Устройство.
        /// </param>
        public AnalogInputsPresenter(AnalogInputsModel model, Device device)
        {
            _model = model;
            _device = device;
            // All three signal properties share one validator that only requires a number; the
            // filter validator also checks the range.
            AddValidator(nameof(TimeFilter), ValidateFilter);
            AddValidator(nameof(MaxSignal), ValidateSignal);
            AddValidator(nameof(MidSignal), ValidateSignal);
            AddValidator(nameof(MinSignal), ValidateSignal);
        }

        /// <summary>
        /// Проверка введенного сигнала.
        /// </summary>
        /// <param name="o">Проверяемый объект.</param>
        /// <returns>Результат проверки, если пройдена, то значение Success, иначе значение из ресурсов.</returns>
        private ValidationResult ValidateSignal(object o)
        {
            if (o == null)
                return new ValidationResult(false, Resources.InputValueMustBeDouble);

            // Same comma handling as the setters, so anything that passes here also converts in
            // the setter.
            if (!double.TryParse(o.ToString().Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                return new ValidationResult(false, Resources.InputValueMustBeDouble);

            return ValidationResult.Success;
        }

        private ValidationResult ValidateFilter(object o)
        {
            if (o == null)
                return new ValidationResult(false, Resources.InputValueMustBeDouble);

            if (!double.TryParse(o.ToString().Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
                return new ValidationResult(false, Resources.InputValueMustBeDouble);

            // Bounds are inclusive: "60" passes, while "75" parses but yields the out-of-range
            // message built from the limits.
            if ((value < MinTimeFilter) || (value > MaxTimeFilter))
                return
                    new ValidationResult(false, string.Format(Resources.ErrorValueOutOfRange,
                        _model.TimeFilter.GetType().Name, MinTimeFilter, MaxTimeFilter, Resources.String277));

            return ValidationResult.Success;
        }

        /// <inheritdoc />
        public Dictionary<string, Parameter[]> GetParameterDictionary()
        {
            return _model.GetParameterDictionary();
        }

        /// <inheritdoc />
        public void PrepareToCalibrating(Device device)
        {
            // Every key used below must exist in the model's dictionary, and each parameter array
            // and model array is indexed by input number from zero.
            var dic = _model.GetParameterDictionary();
            var fTauParameters = dic["f.tau"];
            var timeFilters = _model.DeviceTimeFilter;
            var sensorTypeParams = dic["in-t"];
            var sensorTypes = _model.SensorTypes;
            var lowParams = dic["Ain.L"];
            var lowValues = _model.LowValues;
            var highParams = dic["Ain.H"];
            var highValues = _model.HighValues;
            var channels = _model.Channels;
            var timeFilter = _model.TimeFilter.ToString(CultureInfo.CurrentCulture);
            var inputsWorkModeParams = dic["in.m"];
            var inputsWorkMode = _model.InputsWorkMode;
            var countInputs = _model.GetDeviceDescription().GetAnalogInputCount();
            // Saves each input's current device settings into the model before anything is
            // written, so the restore methods can put them back; a failed read or parse throws
            // before any write happens.
            for (var i = 0; i < countInputs; i++)
            {
                ReadDoubleParameter(device, fTauParameters[i], out timeFilters[i]);
                ReadIntParameter(device, sensorTypeParams[i], out sensorTypes[i]);
                ReadDoubleParameter(device, lowParams[i], out lowValues[i]);
                ReadDoubleParameter(device, highParams[i], out highValues[i]);
                ReadIntParameter(device, inputsWorkModeParams[i], out inputsWorkMode[i]);
            }

            // Channel values are used as indices into the filter parameters, so they are
            // zero-based input numbers; only these channels receive the entered filter.
            foreach (var p in channels.Select(t => fTauParameters[t]))
            {
                p.Value = timeFilter;
                WriteParameter(device, p);
            }
        }

        /// <summary>
        /// A failed device read throws InvalidOperationException, while a value that does not parse
        /// throws ArgumentException carrying the parameter's description.
        /// </summary>
        private static void ReadIntParameter(Device device, Parameter p, out int value)
        {
            var success = device.ReadParameter(p);
            if (!success)
            {
                throw new InvalidOperationException(string.Format(Resources.String497, p.Description, Resources.String498));
            }

            var resultConv = int.TryParse(p.Value, out value);
            if (!resultConv)
            {
                throw new ArgumentException(p.Description);
            }
        }

        private static void ReadDoubleParameter(Device device, Parameter p, out double value)
        {
            var success = device.ReadParameter(p);
            if (!success)
            {
                throw new InvalidOperationException(string.Format(Resources.String497, p.Description, Resources.String498));
            }

            // Parses with the current culture, matching the CurrentCulture formatting used when
            // these values are written back.
            var resultConv = double.TryParse(p.Value, out value);
            if (!resultConv)
            {
                throw new ArgumentException(p.Description);
            }
        }
        
        /// <summary>
        /// Shared by CalibrCoefPresenter for all its device writes; a failed write throws with a
        /// markup message holding the parameter's description and its error text.
        /// </summary>
        internal static void WriteParameter(Device device, Parameter p)
        {
            var success = device.WriteParameter(p);
            if (!success)
            {
                throw new InvalidOperationException(string.Format("{2} <b>\"{0}\"</b>.<br/><br/><font color='red'><b>{1}</b></font><br/><br/>{3}",
                    p.Description, p.Error, Resources.String388, Resources.String498));
            }
        }

        /// <inheritdoc />
        public void RestoreDeviceParameters(Device device, bool isCanceled)
        {
            // Writes back the filter, sensor type and low and high limits that
            // PrepareToCalibrating saved, for every analog input and not just the selected
            // channels.
            var dic = _model.GetParameterDictionary();
            var countInputs = _model.GetDeviceDescription().GetAnalogInputCount();
            var fTauParameters = dic["f.tau"];
            var timeFilters = _model.DeviceTimeFilter;
            var sensorTypeParams = dic["in-t"];
            var sensorTypes = _model.SensorTypes;
            var lowParams = dic["Ain.L"];
            var lowValues = _model.LowValues;
            var highParams = dic["Ain.H"];
            var highValues = _model.HighValues;

            // Each write throws on failure, so inputs after a failing one keep their
            // calibration-time settings.
            for (var i = 0; i < countInputs; i++)
            {
                var p = fTauParameters[i];
                p.Value = timeFilters[i].ToString(CultureInfo.CurrentCulture);
                WriteParameter(device, p);
                p = sensorTypeParams[i];
                p.Value = sensorTypes[i].ToString(CultureInfo.CurrentCulture);
                WriteParameter(device, p);
                p = lowParams[i];
                p.Value = lowValues[i].ToString(CultureInfo.CurrentCulture);
                WriteParameter(device, p);
                p = highParams[i];
                p.Value = highValues[i].ToString(CultureInfo.CurrentCulture);
                WriteParameter(device, p);
            }
        }

        /// <inheritdoc />
        public IEnumerable<Parameter> GetParameterGroup(string name)
        {
            return _model.GetParameterGroup(name);
        }

        /// <inheritdoc />
        public IList<double> GetPointValues(EnumTypeSensor typeSensor)
        {
            // Returns the minimum, middle and maximum points in that order; a sensor type not
            // listed here ends in NotSupportedException.
            switch (typeSensor)
            {
                case EnumTypeSensor.Current:
                    return new[]
                    {
                        5D,
                        CurrentMidPointValue,
                        CurrentMaxPointValue
                    };
                case EnumTypeSensor.Voltage:
                    return new[]
                    {
                        1D,
                        VoltageMidPointValue,
                        VoltageMaxPointValue
                    };
                case EnumTypeSensor.Resistance:
                    return new[]
                    {
                        100D,
                        ResistanceMidPointValue,
                        ResistanceMaxPointValue
                    };
            }

            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public string GetCurrentUnit()
        {
            return Resources.String373;
        }

        /// <inheritdoc />
        public IEnumerable<NListBoxItem> GetTypeSensorItems()
        {
            // Iterated lazily; a sensor type is listed unless one of its DeviceBrowsableAttribute
            // instances rejects the current device, so a type with no such attribute is always
            // listed.
            foreach (var item in Enum.GetNames(typeof(EnumTypeSensor)))
            {
                var field = typeof(EnumTypeSensor).GetField(item);
                var att = field.GetCustomAttributes(typeof(DeviceBrowsableAttribute)).Cast<DeviceBrowsableAttribute>().ToArray();
                var deviceDescription = _model.GetDeviceDescription();
                if (!att.Any(browsable => !browsable.IsBrowsable(deviceDescription)))
                {
                    var attName = (MyDescriptionAttribute)field.GetCustomAttribute(typeof(MyDescriptionAttribute));
                    // Shows the description attribute's text when present, otherwise the enum
                    // name, and keeps the enum value in Tag for the selection.
                    yield return new NListBoxItem(attName != null ? attName.Description : item)
                    {
                        Tag = Enum.Parse(typeof(EnumTypeSensor), item)
                    };
                }
            }
        }

        /// <inheritdoc />
        public void Apply()
        {
        }

        /// <inheritdoc />
        public void ResetModel()
        {
            // Goes through the TimeFilter setter, so validation and PropertyChanged apply; the
            // invariant "1" parses there.
            TimeFilter = DefaultTimeFilter.ToString(CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public bool IsAdditionalResistorRequired => false;

        /// <summary>
        /// Gives the inclusive filter range, 0 to 60.
        /// </summary>
        public Tuple<double, double> MinMaxFilterValues => new Tuple<double, double>(MinTimeFilter, MaxTimeFilter);
    }
}
