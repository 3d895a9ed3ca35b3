/*
 * Validates one input channel and signal type against the settings. From that pair it derives
 * index values, a settling timeout, a single-point gain coefficient and a pass check relative to
 * full scale. The type must be a defined enum value, and the channel must lie between 0 and
 * MaxChannelNumber − 1.
 */
using System;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

public class PrmInputsCalibrationManager
{
    public PrmInputsCalibrationManager(CalibrationInputType type, int channelNumber,
        IPrmInputsCalibrationSettings settings)
    {
        _settings = settings ?? throw new NullReferenceException("settings");
        if (!Enum.IsDefined(typeof(CalibrationInputType), type))
        {
            throw new ArgumentOutOfRangeException("type");
        }

        if (channelNumber < 0 || channelNumber > _settings.MaxChannelNumber - 1)
        {
            throw new ArgumentOutOfRangeException("channelNumber");
        }

        _type = type;
        _channelNumber = channelNumber;
    }

    public double CalibrationTimeout(double filterDelay, double measurmentPeriod)
    {
        if (filterDelay < _settings.MinFilter || filterDelay > _settings.MaxFilter)
        {
            throw new ArgumentOutOfRangeException(nameof(filterDelay));
        }

        // A filter shorter than the period gives three periods, otherwise ten filter values:
        // filter 5 with period 10 gives 30, and filter 20 gives 200.
        return filterDelay < measurmentPeriod ? measurmentPeriod * 3 : filterDelay * 10;
    }

    /// <summary>
    /// Eight channels, a type whose value is 1 and channel 2 give 8·(1 + 1) + 2 = 18.
    /// </summary>
    public int AnalogInputIndex =>
        _settings.MaxChannelNumber * ((int)_type + 1) + _channelNumber;

    public int CoefficientIndex => _settings.MaxType * _channelNumber + (int)_type;

    public int MeasurementIndex => _channelNumber;

    public int AdditionalResistanceIndex => _channelNumber;

    public int MeasurmentPeriodIndex => _channelNumber + 1 + 19;

    public IPrmInputsCalibrationSettings Settings => _settings;


    /// \brief Расчет калибровочных коэффициентов
    /// \param measured Измеренные значения
    ///  \param mount Установленные значения
    //// \return Возвращает калибровочные коэффициенты
    public CalibrationCoefficients CoefficientCalculation(CalibrationValueGroup measured,
        CalibrationValueGroup mount)
    {
        // Only the maximum points are used: a set value of 0.018 over a measured 0.0175 gives
        // about 1.0286. A measured value of 0 gives infinity or NaN rather than an exception.
        double pointMax = mount.PointMax / measured.PointMax;
        return new CalibrationCoefficients(0, pointMax, 0);
    }

    ///  \brief Проверка измерений на соответствие диапазонам
    ///  \param measured Измеренное значение
    ///  \param mount Установленное значение
    ///  \return Возвращает true, если установленное значение соответствует измеренному, false иначе.
    public bool IsCalibrationThresholdPass(double measured, double mount)
    {
        switch (_type)
        {
            case CalibrationInputType.Current:
            case CalibrationInputType.Voltage:
                // Current passes while the difference is under 0.00005, voltage under 0.000125 and
                // resistance under 0.66.
                return Math.Abs(mount - measured) / _settings.MaxValue(_type) < 0.0025;
            case CalibrationInputType.Resistance:
                return Math.Abs(mount - measured) / _settings.MaxValue(_type) < 0.00165;
            default:
                return false;
        }
    }

    #region privite members

    private readonly CalibrationInputType _type;
    private readonly int _channelNumber;
    private readonly IPrmInputsCalibrationSettings _settings;

    #endregion
}
