/*
 * Validates one output channel and signal type, then supplies the index values, signal type code
 * and pass check for that pair, and computes new two-point coefficients from the previous ones. A
 * type outside the defined enum values, or a channel outside 0 to MaxChannelNumber − 1, throws.
 * The second constructor converts TypeOutputEnum first and throws for any value other than voltage
 * and current.
 */
using System;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

public class PrmOutputsCalibrationManager
{
    public PrmOutputsCalibrationManager(CalibrationOutputType type, int channelNumber,
        IPrmOutputsCalibrationSettings settings)
    {
        _settings = settings ?? throw new NullReferenceException("settings");
        if (!Enum.IsDefined(typeof(CalibrationOutputType), type))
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

    public PrmOutputsCalibrationManager(TypeOutputEnum type, int channelNumber,
        IPrmOutputsCalibrationSettings settings)
        : this(ConvertEnum(type), channelNumber, settings)
    {
    }

    public IPrmOutputsCalibrationSettings Settings => _settings;

    public CalibrationOutputType Type => _type;

    public int TypeSignalValue
    {
        get
        {
            switch (_type)
            {
                case CalibrationOutputType.Voltage:
                    return 4;
                case CalibrationOutputType.Current:
                    return 1;
                default:
                    throw new ArgumentOutOfRangeException("_type");
            }
        }
    }

    public int ChannelNumber => _channelNumber;

    public int SignalTypeIndex => _channelNumber;

    public int CoefficientMultiplicativeIndex => _channelNumber;

    public int CoefficientAdditiveIndex => _channelNumber;

    public int OutputIndex => _channelNumber;

    /// <summary>
    /// With MaxType 2, channel 1 gives 2 + (int)type.
    /// </summary>
    public int CalibrationCoefficientIndex => _settings.MaxType * _channelNumber + (int)_type;

    /// <summary>
    /// With full scale 10 a voltage output passes below a difference of 0.05; with full scale 0.02
    /// a current output passes below 0.0001.
    /// </summary>
    public bool IsCalibrationThresholdPass(float measured, float mount)
    {
        // The difference between set and measured values is divided by full scale and compared with 0.005.
        return Math.Abs(mount - measured) / _settings.MaxValue(_type) < CalibrationThreshold;
    }

    public CalibrationCoefficients CoefficientCalculation(CalibrationValueGroup measured, CalibrationValueGroup mount,
        CalibrationCoefficients oldCalibrationCoefficients)
    {
        double pointA = oldCalibrationCoefficients.PointA;
        double pointB = oldCalibrationCoefficients.PointB;
        // Scales the old gain by the ratio of the set span to the measured span between the mid
        // and max points; equal measured mid and max give infinity or NaN. Old A of 1, set 3 and
        // 9, and measured 2.9 and 8.8 give 1·(−6)/(−5.9) ≈ 1.0169.
        double num = pointA * (mount.PointMid - mount.PointMax) / (measured.PointMid - measured.PointMax);
        // Continuing that example, (9 − 1.0169·8.8)·0.1 ≈ 0.0051 is added to the old offset B.
        // PointC is always 0.
        double pointMax = (pointA * mount.PointMax - num * measured.PointMax) * NormalizationCoefficient + pointB;
        return new CalibrationCoefficients(num, pointMax, 0);
    }

    private static CalibrationOutputType ConvertEnum(TypeOutputEnum type)
    {
        switch (type)
        {
            case TypeOutputEnum.AnalogueVoltage:
                return CalibrationOutputType.Voltage;
            case TypeOutputEnum.AnalogueCurrent:
                return CalibrationOutputType.Current;
            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }

    /// <summary>
    /// The factor applied to the offset correction: 0.1 for voltage, 50 for current.
    /// </summary>
    private float NormalizationCoefficient
    {
        get
        {
            switch (_type)
            {
                case CalibrationOutputType.Voltage:
                    return 0.1f;
                case CalibrationOutputType.Current:
                    return 50f;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("{0}: {1}", "CalibrationOutputType", _type));
            }
        }
    }


    //threshold for calibration pass or not
    private const float CalibrationThreshold = 0.005f;
    private readonly IPrmOutputsCalibrationSettings _settings;
    private readonly CalibrationOutputType _type;
    private readonly int _channelNumber;
}
