/*
 * Supports a calibration run that fits a quadratic correction to input readings. A measurement
 * step writes a reset filter value and then the user's filter parameter, waits for the filter to
 * settle and reads the input value back. Three device readings paired with user reference values
 * are fitted by GaussianElimination into three coefficients. Calibration points hold range-checked
 * reference values, the calibrator bundles ordered steps with cancel and error restore actions,
 * and a ±10% check screens readings before calibration.
 */
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

internal class CalibrationException : Exception
{
    public CalibrationException() { }

    public CalibrationException(string message) : base(message) { }

    public CalibrationException(string message, Exception innerException) : base(message, innerException) { }
}

internal sealed class CalibrationMeasurmentStep
{
    public CalibrationMeasurmentStep(Parameter userFtau, IInputIndexer inputIndexer, IParametersCommunication communication)
    {
        _userFtau = userFtau;
        _inputIndexer = inputIndexer;
        _communication = communication;
    }

    /// <summary>
    /// Each failed write throws InvalidOperationException with the parameter's error text, and a
    /// failed read throws it with a resource message. The value read is parsed with the current
    /// culture.
    /// </summary>
    internal float MakeCalibrationStep()
    {
        // reset filter parameter
        var filterReset = (Parameter)_userFtau.Clone();
        filterReset.Value = FilterResetValue.ToString();
        if (!_communication.OpenAndWrite(filterReset))
        {
            throw new InvalidOperationException(filterReset.Error);
        }
        Thread.Sleep(TimeSpan.FromMilliseconds(50));
        var oldFtau = _userFtau.Value;

        // write filter calibration parameter
        var parameter = (Parameter)_userFtau.Clone();
        if (!_communication.OpenAndWrite(parameter))
        {
            throw new InvalidOperationException(parameter.Error);
        }
        // Waits twice the filter value in seconds before reading, so a value of 1.5 gives 3 s. A
        // non-numeric value throws FormatException.
        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(oldFtau, NumberStyles.Float) * 2));

        // read result
        var inputValue = new Parameter("A.inn", typeof(float), _inputIndexer.Index);
        if (!_communication.OpenAndRead(inputValue))
        {
            throw new InvalidOperationException(Properties.Resources.String394);
        }

        return float.Parse(inputValue.Value);
    }

    private const double FilterResetValue = 0.01;

    private readonly Parameter _userFtau;
    private readonly IInputIndexer _inputIndexer;
    private readonly IParametersCommunication _communication;
}

public sealed class CalibrationPoint
{
    public CalibrationPoint(string description, float value, RangeValidator validator, string tooltip = "", string groupName = "")
    {
        Description = description ?? throw new ArgumentNullException(nameof(description));
        _validator = validator;
        _value = value;
        Tooltip = tooltip;
        GroupName = groupName;
    }

    public string Description { get; }

    /// <summary>
    /// The constructor stores its value without this check, so only later assignments are
    /// range-validated.
    /// </summary>
    public float Value
    {
        get => _value;
        set
        {
            if (!_validator.IsValid(value))
            {
                throw new ArgumentException();
            }
            _value = value;
        }
    }

    public string Tooltip { get; }

    public string GroupName { get; }

    /// <summary>
    /// Unlike the setter this does not throw: it returns false with a message filled in with the
    /// validator's minimum and maximum.
    /// </summary>
    public (bool, string) IsValid(float value)
    {
        if (!_validator.IsValid(value))
        {
            return (false, string.Format(Properties.Resources.ValueRangeString, _validator.MinValue, _validator.MaxValue));
        }
        return (true, string.Empty);
    }

    private readonly RangeValidator _validator;
    private float _value;
}

internal sealed class Calibrator : ICalibrator
{
    public IEnumerable<(Action action, string description, int group)> Steps { get; }

    public Action CancelCalibration => () => {
        _preCalibrationState.Restore();
    };

    public Action ErrorRestore => () => {
        _preCalibrationState.RestoreError();
    };

    public Calibrator(ICalibrationModel model, IEnumerable<(Action, string, int)> steps, PreCalibrationState preCalibrationState)
    {
        _model = model;
        Steps = steps;
        _preCalibrationState = preCalibrationState;
    }

    private readonly ICalibrationModel _model;
    private readonly PreCalibrationState _preCalibrationState;
}

internal sealed class CurrentAndVoltageCoefficientCalculation : ICoefficientCalculation
{
    public CurrentAndVoltageCoefficientCalculation(ReadOnlyCollection<float> userInputs,
        Dictionary<int, float> deviceMeasured)
    {
        _userInputs = userInputs;
        _deviceMeasured = deviceMeasured;
    }

    public Dictionary<string, float> Calculate()
    {
        // Each row states A·m² + B·m + C = u for one device reading m and user value u. Readings
        // 0, 1, 2 with user values 1, 3, 7 give A = B = C = 1.
        var systemMatrix = new[,]
        {
            { Math.Pow(_deviceMeasured[0], 2), _deviceMeasured[0], 1, _userInputs[0] },
            { Math.Pow(_deviceMeasured[1], 2), _deviceMeasured[1], 1, _userInputs[1] },
            { Math.Pow(_deviceMeasured[2], 2), _deviceMeasured[2], 1, _userInputs[2] }
        };

        // Two equal readings make the system singular, so Solve returns false and this throws.
        if (!GaussianElimination.Solve(systemMatrix))
        {
            throw new ArgumentException(Properties.Resources.String603);
        }

        return new Dictionary<string, float>
        {
            {"AdC.A", (float) systemMatrix[0, 3]},
            {"AdC.B", (float) systemMatrix[1, 3]},
            {"AdC.C", (float) systemMatrix[2, 3]}
        };
    }

    private readonly ReadOnlyCollection<float> _userInputs;
    private readonly Dictionary<int, float> _deviceMeasured;
}

internal class CurrentIndexCalculator : ICalibrationIndex
{
    public CurrentIndexCalculator(int channelIndex)
    {
        if (channelIndex < 0)
        {
            throw new ArgumentException();
        }

        _channelIndex = channelIndex;
    }

    /// <summary>
    /// Channel 2 gives 3·2 + 1 = 7.
    /// </summary>
    public int Index => 3 * _channelIndex + 1;

    private readonly int _channelIndex;
}

internal class InputPreCalibrationValidator
{
    internal bool Validate(float userInput, float deviceInput)
    {
        // && binds tighter than ||, so this passes when |device| is within 90–110% of |user|, or
        // when user is exactly 0 and |device| is at most 0.1. A user value of 5 accepts 4.5 to
        // 5.5.
        return Math.Abs(deviceInput) >= 0.9 * Math.Abs(userInput) &&
               Math.Abs(deviceInput) <= 1.1 * Math.Abs(userInput) || userInput == 0 && Math.Abs(deviceInput) <= 0.1;
    }

    public float MinValidValue(float userInput)
    {
        // Signed ±10%: 10 gives 9 here and 11 in MaxValidValue, while −10 gives −9 and −11.
        return userInput - (userInput / 10);
    }

    public float MaxValidValue(float userInput)
    {
        return userInput + (userInput / 10);
    }
}
