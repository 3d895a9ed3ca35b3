/*
 * Holds shared calibration values and settings for analog inputs and outputs. Coefficient and
 * value-group structs carry three points between the managers. The outputs presenter builds the
 * two selectable output signal types; before calibration it disables EEPROM storing and sets the
 * channels' signal type through its agent, and RestoreDefaultValues calls
 * EnableEepromStore(false). The two settings classes supply channel counts, filter limits,
 * full-scale values per signal type and default calibration points as fractions of full scale.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PRMx3;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

public struct CalibrationCoefficients
{
    public CalibrationCoefficients(double pointA, double pointB, double pointC)
    {
        PointA = pointA;
        PointB = pointB;
        PointC = pointC;
    }

    public double PointA { get; }

    public double PointB { get; }

    public double PointC { get; }

    public override string ToString()
    {
        return string.Format("PointA: {0}, PointB: {1}, PointC: {2}", PointA, PointB, PointC);
    }
}

public struct CalibrationValueGroup
{
    /// <summary>
    /// pointMid and pointMin default to 0, so the input settings build groups that carry only a
    /// maximum.
    /// </summary>
    public CalibrationValueGroup(double pointMax, double pointMid = 0.0, double pointMin = 0.0)
    {
        PointMax = pointMax;
        PointMid = pointMid;
        PointMin = pointMin;
    }

    public double PointMax { get; }

    public double PointMid { get; }

    public double PointMin { get; }
}

public sealed class AnalogOutputsPresenter
{
    public int AnalogOutputCount => _calibrationAgent.GetAnalogOutputCount();

    public AnalogOutputsPresenter(AnalogOutputsAgent calibrationAgent)
    {
        _calibrationAgent = calibrationAgent;
        // The iterator is copied into a list once, so the reflection runs only here and
        // GetOutputSignalListItems returns the same items on every call.
        _outputSignalList = new List<Nevron.UI.WinForm.Controls.NListBoxItem>(CreateListBoxItems());
    }

    public IEnumerable<Nevron.UI.WinForm.Controls.NListBoxItem> GetOutputSignalListItems()
    {
        return _outputSignalList;
    }

    /// <summary>
    /// Each item shows the enum field's MyDescriptionAttribute text, or the bare enum name when the
    /// attribute is absent, and carries the enum value in Tag. Voltage comes first.
    /// </summary>
    private static IEnumerable<Nevron.UI.WinForm.Controls.NListBoxItem> CreateListBoxItems()
    {
        var name = Enum.GetName(typeof(TypeOutputEnum), TypeOutputEnum.AnalogueVoltage);
        var attribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(typeof(TypeOutputEnum).GetField(name), typeof(MyDescriptionAttribute));
        yield return new Nevron.UI.WinForm.Controls.NListBoxItem(attribute?.Description ?? name) { Tag = TypeOutputEnum.AnalogueVoltage };

        name = Enum.GetName(typeof(TypeOutputEnum), TypeOutputEnum.AnalogueCurrent);
        attribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(typeof(TypeOutputEnum).GetField(name), typeof(MyDescriptionAttribute));
        yield return new Nevron.UI.WinForm.Controls.NListBoxItem(attribute?.Description ?? name) { Tag = TypeOutputEnum.AnalogueCurrent };
    }

    /// <summary>
    /// Pairs with RestoreDefaultValues, which calls EnableEepromStore(false) on the same agent.
    /// </summary>
    internal void PrepareToCalibration(IList<int> channels, TypeOutputEnum outputSignalType)
    {
        _calibrationAgent.DisableEepromStore();
        _calibrationAgent.SetOutputSignalType(channels, outputSignalType);
    }

    internal IEnumerable<IWizardPage> GetCalibrationPages(IList<int> channels, TypeOutputEnum signalType)
    {
        return _calibrationAgent.GetPages(channels, signalType);
    }

    internal void RestoreDefaultValues()
    {
        _calibrationAgent.EnableEepromStore(false);
    }

    private readonly AnalogOutputsAgent _calibrationAgent;

    private readonly List<Nevron.UI.WinForm.Controls.NListBoxItem> _outputSignalList;
}

internal class PRM3InputsSettings : IPrmInputsCalibrationSettings, IPrmCalibrationSettings
{
    public PRM3InputsSettings(int maxChannelNumber)
    {
        MaxChannelNumber = maxChannelNumber;
    }

    public int MaxChannelNumber { get; }
    public int MaxType => 3;

    public double MinFilter => 0;

    public double DefaultFilterValue(EnumTypeSensor type)
    {
        // Current gets 12; voltage, resistance and any other type get 9.
        return type == EnumTypeSensor.Current ? 12 : 9;
    }

    public double MaxFilter => 65;

    public double FilterTimeout => 12;

    public double AdditionalResistorDefaultValue => 49.9;


    public double AdditionalResistorMaxValue => 50;


    public double AdditionalResistorMinValue => 45;


    /// <summary>
    /// Only the maximum is set, at 90% of full scale: current 0.02 gives 0.018 and resistance 400
    /// gives 360. Mid and min stay 0.
    /// </summary>
    public CalibrationValueGroup InputCalibrationPointsDefaultValues(CalibrationInputType type)
    {
        return new CalibrationValueGroup(MaxValue(type) * DefaultMaxCalibrationPoint);
    }

    public CalibrationValueGroup InputCalibrationPointsDefaultValues(EnumTypeSensor type)
    {
        return InputCalibrationPointsDefaultValues(ConvertEnumType(type));
    }

    /// <summary>
    /// These full-scale values are the divisors in PrmInputsCalibrationManager's pass thresholds.
    /// </summary>
    public double MaxValue(CalibrationInputType type)
    {
        switch (type)
        {
            case CalibrationInputType.Current:
                return 0.02;
            case CalibrationInputType.Voltage:
                return 0.05;
            case CalibrationInputType.Resistance:
                return 400;
            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }

    public double MaxValue(EnumTypeSensor type)
    {
        return MaxValue(ConvertEnumType(type));
    }

    /// <summary>
    /// Static so that PrmInputsAgentFactory can convert the model's sensor type. Any other value
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static CalibrationInputType ConvertEnumType(EnumTypeSensor type)
    {
        switch (type)
        {
            case EnumTypeSensor.Current:
                return CalibrationInputType.Current;
            case EnumTypeSensor.Voltage:
                return CalibrationInputType.Voltage;
            case EnumTypeSensor.Resistance:
                return CalibrationInputType.Resistance;
            default:
                throw new ArgumentOutOfRangeException("EnumTypeSensor");
        }
    }

    public int SignalTypeValue(CalibrationInputType typeSensor)
    {
        switch (typeSensor)
        {
            case CalibrationInputType.Current:
                return 4;
            case CalibrationInputType.Resistance:
                return 14;
            case CalibrationInputType.Voltage:
                return 1;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public int SignalTypeValue(EnumTypeSensor typeSensor)
    {
        return SignalTypeValue(ConvertEnumType(typeSensor));
    }

    public bool IsAdditionalResistorRequired(EnumTypeSensor type)
    {
        return IsAdditionalResistorReqired(ConvertEnumType(type));
    }

    /// <summary>
    /// Only current inputs need the additional resistor, whose default of 49.9 lies within the 45
    /// to 50 limits above.
    /// </summary>
    public bool IsAdditionalResistorReqired(CalibrationInputType type)
    {
        return type == CalibrationInputType.Current;
    }

    private const double DefaultMaxCalibrationPoint = 0.9;
}

internal class PRM3OutputsSettings : IPrmOutputsCalibrationSettings, IPrmCalibrationSettings
{
    /// <summary>
    /// MaxChannelNumber limits the channels PrmOutputsCalibrationManager accepts to 0 and 1, and
    /// MaxType spaces its coefficient index as channel·2 + type.
    /// </summary>
    public int MaxChannelNumber => 2;

    public int MaxType => 2;

    public int OutputDelay => 5000;

    public double CalibrationPointA => DefaultMaxCalibrationPoint;

    public double CalibrationPointB => DefaultMidCalibrationPoint;

    /// <summary>
    /// Voltage (full scale 10) gives 9, 3 and 0; current (full scale 0.02) gives 0.018, 0.006 and
    /// 0.
    /// </summary>
    public CalibrationValueGroup OutputsCalibrationPointsDefaultValues(CalibrationOutputType type)
    {
        return new CalibrationValueGroup(MaxValue(type) * DefaultMaxCalibrationPoint, MaxValue(type) * DefaultMidCalibrationPoint, 0);
    }

    /// <summary>
    /// This full scale also divides the difference in PrmOutputsCalibrationManager's pass check.
    /// Any other type throws.
    /// </summary>
    public double MaxValue(CalibrationOutputType type)
    {
        if (type == CalibrationOutputType.Voltage)
        {
            return 10;
        }
        if (type == CalibrationOutputType.Current)
        {
            return 0.02;
        }
        throw new ArgumentOutOfRangeException("type");
    }

    public const double DefaultMaxCalibrationPoint = 0.9;

    public const double DefaultMidCalibrationPoint = 0.3;
}
