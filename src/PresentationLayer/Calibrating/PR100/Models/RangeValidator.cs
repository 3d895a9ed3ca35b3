namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;

/// <summary>
/// RangeValidator
/// </summary>
public sealed class RangeValidator
{
	/// <summary>
	/// Initializes a new instance of the <see cref="RangeValidator" /> class.
	/// </summary>
	/// <param name="minValue">Minimum value.</param>
	/// <param name="maxValue">Max value.</param>
	public RangeValidator ( float minValue, float maxValue )
	{
		// The bounds are not ordered; if min is greater than max, IsValid is never true.
		MinValue = minValue;
		MaxValue = maxValue;
	}

	/// <summary>
	/// Gets the minimum value.
	/// </summary>
	/// <value>The minimum value.</value>
	public float MinValue { get; }

	/// <summary>
	/// Gets the maximum value.
	/// </summary>
	/// <value>The maximum value.</value>
	public float MaxValue { get; }

	/// <summary>
	/// Determines whether the specified value is valid.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns><c>true</c> if the specified value is valid; otherwise, <c>false</c>.</returns>
	public bool IsValid ( float value ) => MinValue <= value && value <= MaxValue;
}
