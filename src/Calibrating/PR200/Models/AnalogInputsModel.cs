/*
 * Holds the state of one analog-input calibration session for a device: the operator's settings
 * (time filter, target signal levels, chosen channels, sensor type) and per-input arrays that the
 * presenters fill with raw readings, coefficients and saved device settings. Every per-input array
 * is sized from the device's analog input count when the model is built. The two-dimensional
 * arrays have one column per MeasurementPointType name. Parameter lookups go through the shared
 * CalibratingDataModel, whose groups are indexed by input number, so one channel number indexes
 * both the arrays here and a parameter group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Calibrating.PR200.Models
{
    public class AnalogInputsModel
    {
        public const int SensorCount = 3;

        #region Fields

        private double _timeFilter;
        private double _minSignal;
        private double _midSignal;
        private double _maxSignal;
        /// <summary>
        /// Zero-based input numbers chosen for calibration. Presenters show them as channel + 1,
        /// and text built for a single channel reads element 0, so the array must not be empty when
        /// it is used.
        /// </summary>
        private int[] _channels;
        /// <summary>
        /// When true, finish messages and the measurement table cover every analog input of the
        /// device instead of only Channels.
        /// </summary>
        private bool _writeAllChannels;
        private EnumTypeSensor _typeSensor;
        private readonly CalibratingDataModel _calibratingData;
        private readonly double[,] _calibCoeffs;
        private readonly double[,] _rawValues;
        /// <summary>
        /// One saved time filter per input. RestoreDeviceParameters writes each of these back to
        /// the device, so they must hold the device's own values before a measurement changes them.
        /// </summary>
        private readonly double[] _deviceTimeFilter;
        private readonly int[] _sensorTypes;
        private readonly double[] _lowValues;
        private readonly double[] _highValues;
        /// <summary>
        /// Per-input mode codes. InfoPresenter treats a value equal to TypeInputEnum.Discret as a
        /// discrete-mode input.
        /// </summary>
        private readonly int[] _inputsWorkMode;
        private bool _restoredAfterMeasurement;

        #endregion


        #region Parameters

        public double TimeFilter
        {
            get { return _timeFilter; }
            set { _timeFilter = value; }
        }

        public double MinSignal
        {
            get { return _minSignal; }
            set { _minSignal = value; }
        }

        public double MidSignal
        {
            get { return _midSignal; }
            set { _midSignal = value; }
        }

        public double MaxSignal
        {
            get { return _maxSignal; }
            set { _maxSignal = value; }
        }

        public int[] Channels
        {
            get { return _channels; }
            set { _channels = value; }
        }

        public bool WriteAllChannels
        {
            get { return _writeAllChannels; }
            set { _writeAllChannels = value; }
        }

        public EnumTypeSensor TypeSensor
        {
            get { return _typeSensor; }
            set { _typeSensor = value; }
        }

        public double[,] RawValues
        {
            get { return _rawValues; }
        }

        public double[,] CalibrationCoeffs
        {
            get { return _calibCoeffs; }
        }

        public double[] DeviceTimeFilter
        {
            get { return _deviceTimeFilter; }
        }

        public int[] SensorTypes
        {
            get { return _sensorTypes; }
        }

        public double[] LowValues
        {
            get { return _lowValues; }
        }

        public double[] HighValues
        {
            get { return _highValues; }
        }

        public int[] InputsWorkMode
        {
            get { return _inputsWorkMode; }
        }

        public bool RestoredAfterMeasurement
        {
            get { return _restoredAfterMeasurement; }
            set { _restoredAfterMeasurement = value; }
        }

        /// <summary>
        /// Read-only view of the flag kept in the shared CalibratingDataModel, so every model built
        /// on the same data sees the same value.
        /// </summary>
        public bool WasDeviceLogicEnabled
        {
            get { return _calibratingData.WasDeviceLogicEnabled; }
        }

        #endregion


        #region Constructor

        public AnalogInputsModel(CalibratingDataModel calibratingData)
        {
            _calibratingData = calibratingData;

            // Columns are indexed by (int)MeasurementPointType, so each point's value must lie
            // between zero and this count minus one.
            int MeasurementTypeCount = Enum.GetNames(typeof (MeasurementPointType)).Length;
            int deviceInputCount = _calibratingData.GetDeviceDescription().GetAnalogInputCount();
            _rawValues = new double[deviceInputCount,MeasurementTypeCount];
            _calibCoeffs = new double[deviceInputCount,MeasurementTypeCount];
            _deviceTimeFilter = new double[deviceInputCount];
            _sensorTypes = new int[deviceInputCount];
            _lowValues = new double[deviceInputCount];
            _highValues = new double[deviceInputCount];
            _inputsWorkMode = new int[deviceInputCount];
        }

        /// <summary>
        /// Возвращает базовый индекс для аналогового входа, т.е. номер первого в списке входов, относящихся к
        /// выбранному измерителю
        /// </summary>
        internal int GetAnalogInputParameterBaseIndex()
        {
            int deviceInputCount = _calibratingData.GetDeviceDescription().GetAnalogInputCount();
            // Worked example: for a device with 8 analog inputs, Voltage gives 8, Current 16 and
            // Resistance 24. The caller adds the channel number, so Current channel 2 reads
            // parameter index 18. Any other sensor type throws NotSupportedException.
            switch (_typeSensor)
            {
                case EnumTypeSensor.Current:
                    return deviceInputCount*2;
                case EnumTypeSensor.Voltage:
                    return deviceInputCount;
                case EnumTypeSensor.Resistance:
                    return deviceInputCount*3;
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        #region Methods

        internal Dictionary<string, Parameter[]> GetParameterDictionary()
        {
            return _calibratingData.Parameters;
        }

        internal DeviceDescription GetDeviceDescription()
        {
            return _calibratingData.GetDeviceDescription();
        }


        /// <summary>
        /// Throws InvalidOperationException for an unknown group name. An index outside the group
        /// makes ElementAt throw ArgumentOutOfRangeException.
        /// </summary>
        public Parameter GetParameter(string name, int index)
        {
            return GetParameterGroup(name).ElementAt(index);
        }

        public IEnumerable<Parameter> GetParameterGroup(string name)
        {
            Parameter[] group;
            // A missing group is an error rather than an empty sequence, so a misspelt name fails
            // at once.
            if (!_calibratingData.Parameters.TryGetValue(name, out group))
            {
                throw new InvalidOperationException();
            }
            return group;
        }

        #endregion
    }
}
