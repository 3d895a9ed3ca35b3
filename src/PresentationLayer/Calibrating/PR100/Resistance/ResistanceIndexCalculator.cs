using System;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Resistance;

/// <summary>
/// Maps a channel and a range to a flat index, three ranges per channel.
/// </summary>
internal class ResistanceIndexCalculator : ICalibrationIndex
{
	private readonly int _channelIndex;
	private readonly int _rangeIndex;

	/// <summary>
	/// Initializes a new instance of the <see cref="ResistanceIndexCalculator" /> class.
	/// </summary>
	/// <param name="channelIndex">Index of the channel (0-based).</param>
	/// <param name="rangeIndex">Индекс диапазона сопротивления.</param>
	/// <exception cref="System.ArgumentException">Wrong values.</exception>
	public ResistanceIndexCalculator ( int channelIndex, int rangeIndex )
	{
		// Only negative values are rejected; there is no upper bound on either index.
		if ( channelIndex < 0 || rangeIndex < 0 )
			throw new ArgumentException ();

		_channelIndex = channelIndex;
		_rangeIndex = rangeIndex;
	}

	/// <summary>
	/// Вычисляет индекс конкретного сопротивления: 1 - 10 Ом, 2 - 100 Ом, 3 - 400 Ом, 4 - 10 Ом, 5 - 100 Ом, 6 - 400 Ом.
	/// </summary>
	/// <value>The index.</value>
	/// <returns>Index 1-based value.</returns>
	public int Index => _channelIndex * 3 + _rangeIndex;
}
