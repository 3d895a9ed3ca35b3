using System;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Resistance;

/// <summary>
/// Представляет номер выбранного воротом входа сопротивления для соответсвующего
/// входу регистра каркаса.
/// </summary>
/// <seealso cref="ProgramRelayFBD.PresentationLayer.Calibrating.IInputIndexer" />
internal class ResistanceInputIndexer : IInputIndexer
{
	/// <summary>
	/// Register index for a channel placed after a block of three entries per channel.
	/// </summary>
	private readonly int _channelsCount;
	private readonly int _channelIndex;

	/// <summary>
	/// Initializes a new instance of the <see cref="ResistanceInputIndexer" /> class.
	/// </summary>
	/// <param name="channelsCount">Количество каналов прибора.</param>
	/// <param name="channelIndex">Индекс канала для которого необходимо выделить регистр.</param>
	/// <exception cref="System.ArgumentException">Wrong values.</exception>
	public ResistanceInputIndexer ( int channelsCount, int channelIndex )
	{
		// A zero channel count is rejected, but the channel index is not checked against the
		// count.
		if ( channelsCount <= 0 || channelIndex < 0 )
			throw new ArgumentException ();

		_channelsCount = channelsCount;
		_channelIndex = channelIndex;
	}

	/// <summary>
	/// Индекс регистра для канала.
	/// </summary>
	/// <value>Регистр.</value>
	/// <returns>Integer value (1 based).</returns>
	public int Index => _channelsCount * 3 + _channelIndex;
}
