/*
 * Carries the coefficient step of input calibration, working on the AnalogInputsModel that the
 * other input steps share. For each selected channel it solves a three-by-three linear system from
 * the raw readings taken at the minimum, middle and maximum points, which gives coefficients A, B
 * and C. It also accepts coefficients typed by hand, each checked against its own open range. It
 * writes the coefficients to the device at an index chosen by the sensor type, to the selected
 * channels or to all inputs. PrepareForMeasurement switches the channels into a fixed measurement
 * setup and clears RestoredAfterMeasurement. RestoreAfterMeasurement writes the saved settings
 * back once and then sets that flag.
 */
using ProgramRelayFBD.Calibrating.PR200.Models;
using System;
using ProgramRelayFBD.Properties;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.PresentationLayer.Calibrating;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters
{
    public sealed class CalibrCoefPresenter
    {
        /// <summary>
        /// Open ranges for coefficients A, B and C: ValidateAndStoreCoefficient rejects a value
        /// equal to a bound, so B = 1.1 fails while 1.05 passes.
        /// </summary>
        private const float Amin = -0.01f;
        private const float Amax = 0.01f;
        private const float Bmin = 0.9f;
        private const float Bmax = 1.1f;
        private const float Cmin = -10f;
        private const float Cmax = 10f;

        private readonly AnalogInputsModel _model;
        
        /// <summary>
        /// When true, PerformCalibrating and PrepareForMeasurement act on every analog input
        /// instead of the selected channels.
        /// </summary>
        public bool WriteAllChannels
        {
            get { return _model.WriteAllChannels; }
            set { _model.WriteAllChannels = value; }
        }

        public CalibrCoefPresenter(AnalogInputsModel model)
        {
            _model = model;
        }

        #region Вычисление калибровочных коэффициентов

        /// <summary>
        /// Several selected channels produce a general label; a single channel produces a label
        /// with its stored number.
        /// </summary>
        internal string GetChannel()
        {
            var channels = _model.Channels;
            if (channels.Length > 1)
                return Resources.String401;
            return $"{Resources.String402} {channels[0]}";
        }

        internal int GetAnalogueInputCount()
        {
            return _model.GetDeviceDescription().GetAnalogInputCount();
        }

        internal string GetTypeSensorName()
        {
            // Uses the enum field's description attribute when present, otherwise the plain enum
            // name.
            var name = Enum.GetName(typeof(EnumTypeSensor), _model.TypeSensor);
            var description = (MyDescriptionAttribute) typeof(EnumTypeSensor).
                GetField(name)
                .GetCustomAttribute(typeof(MyDescriptionAttribute));
            return description == null ? name : description.Description;
        }

        internal string GetTimeFilter()
        {
            return _model.TimeFilter.ToString(CultureInfo.CurrentCulture);
        }

        internal Dictionary<string, Parameter[]> GetParameterDictionary() => _model.GetParameterDictionary();

        internal double[,] GetCalibCoefficients() => _model.CalibrationCoeffs;

        /// <summary>
        /// A single selected channel gives its own index; several give index 0.
        /// </summary>
        internal int GetCurrentChannelIndex()
        {
            var channels = _model.Channels;
            if (channels.Length <= 1)
                return channels[0];
            return 0;
        }

        internal void ValidateAndStoreCoefficient(int channelIndex, int coeffIndex, string coeffStr)
        {
            // Commas become dots before parsing with the invariant culture; the error message
            // numbers coefficients from 1.
            if (!float.TryParse(coeffStr.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float value))
                throw new ArgumentException(string.Format(Resources.String598, coeffIndex + 1));

            switch (coeffIndex)
            {
                case 0:
                    if (value <= Amin || value >= Amax)
                        throw new ArgumentException(string.Format(Resources.String597, coeffIndex + 1, Amin, Amax));
                    break;
                case 1:
                    if (value <= Bmin || value >= Bmax)
                        throw new ArgumentException(string.Format(Resources.String597, coeffIndex + 1, Bmin, Bmax));
                    break;
                case 2:
                    if (value <= Cmin || value >= Cmax)
                        throw new ArgumentException(string.Format(Resources.String597, coeffIndex + 1, Cmin, Cmax));
                    break;
            }

            // Stores the value in the shared model array that GetCalibCoefficients and
            // PerformCalibrating read.
            _model.CalibrationCoeffs[channelIndex, coeffIndex] = value;
        }

        internal void PerformCalibrating(Device device, int currentChannelIndex)
        {
            var coefs = _model.CalibrationCoeffs;
            int k;
            // k picks one of three parameter slots per channel at index 3 * c + k, so channel 1
            // uses index 5 for voltage, 4 for current and 3 for any other type.
            switch (_model.TypeSensor)
            {
                case EnumTypeSensor.Voltage:
                k = 2;
                    break;
                case EnumTypeSensor.Current:
                    k = 1;
                    break;
                default:
                    k = 0;
                    break;
            }
            var writeAllChannels = _model.WriteAllChannels;
            int[] channels;
            if (writeAllChannels)
            {
                var analogInputCount = _model.GetDeviceDescription().GetAnalogInputCount();
                channels = new int[analogInputCount];
                for (var i = 0; i < analogInputCount; i++)
                {
                    channels[i] = i;
                }
            }
            else
            {
                channels = _model.Channels;
            }
            foreach (var c in channels)
            {
                // When writing all channels, every input gets the coefficients computed for
                // currentChannelIndex; otherwise each channel gets its own row.
                var calibrateChannelIndex = writeAllChannels ? currentChannelIndex : c;
                // A, B and C are three parameters sharing the same index; their descriptions
                // number the channel from 1.
                var p = new Parameter("AdC.A", typeof(float), 3 * c + k, string.Format(Resources.String604, "AdC.A", c+1), false)
                {
                    Value = coefs[calibrateChannelIndex, 0].ToString(CultureInfo.CurrentCulture)
                };
                AnalogInputsPresenter.WriteParameter(device, p);

                p = new Parameter("AdC.B", typeof(float), 3 * c + k, string.Format(Resources.String604, "AdC.B", c+1), false)
                {
                    Value = coefs[calibrateChannelIndex, 1].ToString(CultureInfo.CurrentCulture)
                };
                AnalogInputsPresenter.WriteParameter(device, p);

                p = new Parameter("AdC.C", typeof(float), 3 * c + k, string.Format(Resources.String604, "AdC.C", c+1), false)
                {
                    Value = coefs[calibrateChannelIndex, 2].ToString(CultureInfo.CurrentCulture)
                };
                AnalogInputsPresenter.WriteParameter(device, p);

            }
        }

        #endregion

        #region Преходы на этапы калибровки

        internal void PrepareForMeasurement(Device device)
        {
            short high;
            short low;
            // Limits written to Ain.L and Ain.H for measurement are 0 to 1 for voltage, 4 to 20
            // for current and 0 to 10 for any other type.
            switch (_model.TypeSensor)
            {
                case EnumTypeSensor.Voltage:
                    low = 0; high = 1;
                    break;
                case EnumTypeSensor.Current:
                    low = 4; high = 20;
                    break;
                default:
                    low = 0; high = 10;
                    break;
            }
            var writeAllChannels = _model.WriteAllChannels;
            int[] channels;
            if (writeAllChannels)
            {
                var analogInputCount = _model.GetDeviceDescription().GetAnalogInputCount();
                channels = new int[analogInputCount];
                for (var i = 0; i < analogInputCount; i++)
                {
                    channels[i] = i;
                }
            }
            else
            {
                channels = _model.Channels;
            }

            // Cleared before the writes, so RestoreAfterMeasurement still runs if one of these
            // writes throws partway.
            _model.RestoredAfterMeasurement = false;
            
            foreach (var c in channels)
            {
                // Each channel gets the chosen sensor type, the limits above and the analogue work
                // mode, in that order.
                var p = new Parameter("in-t", typeof(byte), c, Resources.String618, false)
                {
                    Value = ((int)_model.TypeSensor).ToString(CultureInfo.CurrentCulture)
                };
                AnalogInputsPresenter.WriteParameter(device, p);

                p = new Parameter("Ain.L", typeof(float), c, Resources.String619, false)
                {
                    Value = low.ToString(CultureInfo.CurrentCulture)
                };
                AnalogInputsPresenter.WriteParameter(device, p);

                p = new Parameter("Ain.H", typeof(float), c, Resources.String620, false)
                {
                    Value = high.ToString(CultureInfo.CurrentCulture)
                };
                AnalogInputsPresenter.WriteParameter(device, p);

                p = new Parameter("in.m", typeof(byte), c, Resources.String620, false)
                {
                    Value = ((int)TypeInputEnum.Analogue).ToString(CultureInfo.CurrentCulture)
                };
                AnalogInputsPresenter.WriteParameter(device, p);
            }
        }

        /// <summary>
        /// Writes back the filter values that PrepareToCalibrating saved, for every entry of the
        /// filter parameter array.
        /// </summary>
        internal void RestoreAfterCalibrating(Device device)
        {
            var fTau = _model.GetParameterDictionary()["f.tau"];
            var timeFilters = _model.DeviceTimeFilter;

            for (var i = 0; i < fTau.Length; i++)
            {
                var p = fTau[i];
                p.Value = timeFilters[i].ToString(CultureInfo.CurrentCulture);
                AnalogInputsPresenter.WriteParameter(device, p);
            }
        }

        internal void RestoreAfterMeasurement(Device device)
        {
            RestoreAfterMeasurement(device, _model);
        }

        /// <summary>
        /// Static so that callers holding only the model can use it too. The flag makes repeated
        /// calls do nothing, and it is set only after every write succeeds, so a failed restore
        /// runs again on the next call.
        /// </summary>
        internal static void RestoreAfterMeasurement(Device device, AnalogInputsModel model)
        {
            if (model.RestoredAfterMeasurement) return;

            var dic = model.GetParameterDictionary();
            var countInputs = model.GetDeviceDescription().GetAnalogInputCount();
            var sensorTypeParams = dic["in-t"];
            var sensorTypes = model.SensorTypes;
            var lowParams = dic["Ain.L"];
            var lowValues = model.LowValues;
            var highParams = dic["Ain.H"];
            var highValues = model.HighValues;
            var inputsWorkModeParams = dic["in.m"];
            var inputsWorkMode = model.InputsWorkMode;

            for (var i = 0; i < countInputs; i++)
            {
                var p = sensorTypeParams[i];
                p.Value = sensorTypes[i].ToString(CultureInfo.CurrentCulture);
                AnalogInputsPresenter.WriteParameter(device, p);

                p = lowParams[i];
                p.Value = lowValues[i].ToString(CultureInfo.CurrentCulture);
                AnalogInputsPresenter.WriteParameter(device, p);

                p = highParams[i];
                p.Value = highValues[i].ToString(CultureInfo.CurrentCulture);
                AnalogInputsPresenter.WriteParameter(device, p);

                p = inputsWorkModeParams[i];
                p.Value = ((int)inputsWorkMode[i]).ToString(CultureInfo.CurrentCulture);
                AnalogInputsPresenter.WriteParameter(device, p);
            }
            model.RestoredAfterMeasurement = true;
        }
        #endregion

        /// <summary>
        /// Scales each entered point before fitting: voltage is divided by 10, and current maps 4
        /// to 20 onto 0 to 1 as (x - 4) / 16, so 12 gives 0.5. Other types are used as entered.
        /// </summary>
        internal void GetCalibratingCoefficients(Owen.ExternalInterfaces.IWizard wizard)
        {
            var rawValues = _model.RawValues;
            var channels = _model.Channels;
            var coefs = _model.CalibrationCoeffs;
            double minSignal, midSignal, maxSignal;
            switch (_model.TypeSensor)
            {
                case EnumTypeSensor.Voltage:
                    minSignal = _model.MinSignal / 10D;
                    midSignal = _model.MidSignal / 10D;
                    maxSignal = _model.MaxSignal / 10D;
                    break;
                case EnumTypeSensor.Current:
                    minSignal = (_model.MinSignal - 4) / 16D;
                    midSignal = (_model.MidSignal - 4) / 16D;
                    maxSignal = (_model.MaxSignal - 4) / 16D;
                    break;
                default:
                    minSignal = _model.MinSignal;
                    midSignal = _model.MidSignal;
                    maxSignal = _model.MaxSignal;
                    break;
            }

            foreach (var c in channels)
            {
                // Rows take the form [r², r, 1 | y] for the min, middle and max raw readings r, so
                // the solution gives A·r² + B·r + C equal to each scaled point.
                var myMatrix = new [,]
                {
                    { rawValues[c, 0] * rawValues[c, 0], rawValues[c, 0], 1, minSignal },
                    { rawValues[c, 1] * rawValues[c, 1], rawValues[c, 1], 1, midSignal },
                    { rawValues[c, 2] * rawValues[c, 2], rawValues[c, 2], 1, maxSignal }
                };
                
                // Solves in place: on success the last column holds A, B and C in row order; on
                // failure it throws, leaving coefficients stored for channels handled earlier.
                var bValue = GaussianElimination.Solve(myMatrix);

                if (!bValue)
                {
                    throw new ArgumentException(Resources.String603);
                }
                coefs[c, 0] = myMatrix[0, 3];
                coefs[c, 1] = myMatrix[1, 3];
                coefs[c, 2] = myMatrix[2, 3];
            }
        }
    }
}
