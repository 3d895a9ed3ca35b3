using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Resistance;

/// <summary>
/// Class ResistanceCoefficientCalculationMaxRange.
/// Implements the <see cref="ICoefficientCalculation" />
/// </summary>
/// <seealso cref="ICoefficientCalculation" />
internal class ResistanceCoefficientCalculationMaxRange : ICoefficientCalculation
{
	/// <summary>
	/// The _original device calibration coef
	/// </summary>
	private readonly Dictionary<string, float> _originalDeviceCalibrationCoef;

	/// <summary>
	/// The _user input
	/// </summary>
	private readonly ReadOnlyCollection<float> _userInput;

	/// <summary>
	/// The _device measured
	/// </summary>
	private readonly Dictionary<int, float> _deviceMeasured;

	/// <summary>
	/// Initializes a new instance of the <see cref="ResistanceCoefficientCalculationMaxRange" /> class.
	/// </summary>
	/// <param name="originalDeviceCalibrationCoef">Изначальные калибровочные коэффициенты в прибора.</param>
	/// <param name="userInput">Ввод пользователя.</param>
	/// <param name="deviceMeasured">The measured.</param>
	public ResistanceCoefficientCalculationMaxRange ( Dictionary<string, float> originalDeviceCalibrationCoef, ReadOnlyCollection<float> userInput, Dictionary<int, float> deviceMeasured )
	{
		_originalDeviceCalibrationCoef = originalDeviceCalibrationCoef;
		_userInput = userInput;
		_deviceMeasured = deviceMeasured;
	}

	/// <summary>
	/// Рассчитывает новые калибровочные коэффициенты АЦП.
	/// </summary>
	/// <returns>Словарь коэффициентов по их именам.</returns>
	public Dictionary<string, float> Calculate ()
	{
		// Normalises register 4 through the current coefficients as E·m/(m+d); a measured value
		// equal to −d divides by zero and gives infinity or NaN.
		var reg1Normalized = _originalDeviceCalibrationCoef["AdC.E"] * _deviceMeasured [ 4 ] / ( _deviceMeasured [ 4 ] + _originalDeviceCalibrationCoef["AdC.d"] );
		// Same normalisation for register 5; registers 4 and 5 are the two measurements of this
		// upper range.
		var reg2Normalized = _originalDeviceCalibrationCoef["AdC.E"] * _deviceMeasured [ 5 ] / ( _deviceMeasured [ 5 ] + _originalDeviceCalibrationCoef["AdC.d"] );

		// Solves for the new offset from two reference values u0, u1. With u0=100, u1=400, r1=0.2,
		// r2=0.5: 100·400·0.3/(0.2·400−0.5·100)=12000/30=400. Equal ratios r1/u0 and r2/u1 make
		// the denominator zero.
		var nextAdCOffset = _userInput [ 0 ] * _userInput [ 1 ] * ( reg2Normalized - reg1Normalized ) / ( reg1Normalized * _userInput [ 1 ] - reg2Normalized * _userInput [ 0 ] );
		// Slope from the second point: 0.5+0.5·400/400=1.0. A zero second reference value divides
		// by zero.
		var nextAdCSlope = reg2Normalized + reg2Normalized * nextAdCOffset / _userInput [ 1 ];

		// Both keys are always returned, so the caller can write them back over the originals by
		// name.
		return new Dictionary<string, float> { { "AdC.d", nextAdCOffset }, { "AdC.E", nextAdCSlope } };
	}
}
