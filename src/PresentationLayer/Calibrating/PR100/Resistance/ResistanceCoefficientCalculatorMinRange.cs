using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Resistance;

/// <summary>
/// Coefficients for the lowest range; identical to the middle range except that it reads
/// measurements 0 and 1.
/// </summary>
internal class ResistanceCoefficientCalculatorMinRange : ICoefficientCalculation
{
	/// <summary>
	/// The original device calibration coef
	/// </summary>
	private readonly Dictionary<string, float> _originalDeviceCalibrationCoef;

	/// <summary>
	/// The user input
	/// </summary>
	private ReadOnlyCollection<float> _userInputs;
	/// <summary>
	/// The deviceMeasured
	/// </summary>
	private Dictionary<int, float> _deviceMeasured;

	/// <summary>
	/// Initializes a new instance of the <see cref="ResistanceCoefficientCalculatorMinRange" /> class.
	/// </summary>
	/// <param name="originalDeviceCalibrationCoef">The original device calibration coef.</param>
	/// <param name="userInputs">The user inputs.</param>
	/// <param name="deviceMeasured">The deviceMeasured.</param>
	/// <exception cref="ArgumentNullException">
	/// originalCoefficients
	/// or
	/// userInputs
	/// or
	/// devicemeasured
	/// </exception>
	public ResistanceCoefficientCalculatorMinRange ( Dictionary<string, float> originalDeviceCalibrationCoef, ReadOnlyCollection<float> userInputs, Dictionary<int, float> deviceMeasured )
	{
		_originalDeviceCalibrationCoef = originalDeviceCalibrationCoef ?? throw new ArgumentNullException ( nameof ( originalDeviceCalibrationCoef ) );
		_userInputs = userInputs ?? throw new ArgumentNullException ( nameof ( userInputs ) );
		this._deviceMeasured = deviceMeasured ?? throw new ArgumentNullException ( nameof ( deviceMeasured ) );
		// Exactly two reference values are needed, one per measured point.
		if ( _userInputs.Count != 2 )
			throw new ArgumentException ();
	}

	/// <summary>
	/// Calculates new AdC coefficients.
	/// </summary>
	/// <returns>Dictionary for key value coefficients.</returns>
	public Dictionary<string, float> Calculate ()
	{
		// Raw reading from measurement 0 with the current scaling removed; a current d of zero
		// gives infinity or NaN.
		var reg1Normalized = ( _deviceMeasured [ 0 ] - _originalDeviceCalibrationCoef["AdC.E"] ) / _originalDeviceCalibrationCoef["AdC.d"];
		var reg2Normalized = ( _deviceMeasured [ 1 ] - _originalDeviceCalibrationCoef["AdC.E"] ) / _originalDeviceCalibrationCoef["AdC.d"];

		// Equal raw readings at both points make this a division by zero.
		var nextAdCOffset = ( _userInputs [ 0 ] - _userInputs [ 1 ] ) / ( reg1Normalized - reg2Normalized );
		var nextAdCSlope = _userInputs [ 1 ] - reg2Normalized * nextAdCOffset;

		return new Dictionary<string, float> { { "AdC.d", nextAdCOffset }, { "AdC.E", nextAdCSlope } };
	}
}
