using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Resistance;

/// <summary>
/// Coefficients for the middle range, from measurements 2 and 3 and two user reference values,
/// using a linear model unlike the upper range.
/// </summary>
internal class ResistanceCoefficientCalculatorMidRange : ICoefficientCalculation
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
	/// Initializes a new instance of the <see cref="ResistanceCoefficientCalculatorMidRange" /> class.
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
	public ResistanceCoefficientCalculatorMidRange ( Dictionary<string, float> originalDeviceCalibrationCoef, ReadOnlyCollection<float> userInputs, Dictionary<int, float> deviceMeasured )
	{
		_originalDeviceCalibrationCoef = originalDeviceCalibrationCoef ?? throw new ArgumentNullException ( nameof ( originalDeviceCalibrationCoef ) );
		_userInputs = userInputs ?? throw new ArgumentNullException ( nameof ( userInputs ) );
		this._deviceMeasured = deviceMeasured ?? throw new ArgumentNullException ( nameof ( deviceMeasured ) );
		// Exactly two reference values are needed, one per measured point; any other count fails
		// here rather than in Calculate.
		if ( _userInputs.Count != 2 )
			throw new ArgumentException ();
	}

	/// <summary>
	/// Calculates new AdC coefficients.
	/// </summary>
	/// <returns>Dictionary for key value coefficients.</returns>
	public Dictionary<string, float> Calculate ()
	{
		// Reverts the current linear scaling, (m−E)/d, to get the raw reading. A current d of zero
		// gives infinity or NaN.
		var reg1Normalized = ( _deviceMeasured [ 2 ] - _originalDeviceCalibrationCoef["AdC.E"] ) / _originalDeviceCalibrationCoef["AdC.d"];
		var reg2Normalized = ( _deviceMeasured [ 3 ] - _originalDeviceCalibrationCoef["AdC.E"] ) / _originalDeviceCalibrationCoef["AdC.d"];

		// New gain is the slope through both points: with u0=10, u1=100, r1=2, r2=20 it is
		// −90/−18=5. Equal raw readings divide by zero.
		var nextAdCOffset = ( _userInputs [ 0 ] - _userInputs [ 1 ] ) / ( reg1Normalized - reg2Normalized );
		// New offset makes the second point land exactly: 100−20·5=0.
		var nextAdCSlope = _userInputs [ 1 ] - reg2Normalized * nextAdCOffset;

		return new Dictionary<string, float> { { "AdC.d", nextAdCOffset }, { "AdC.E", nextAdCSlope } };
	}
}
