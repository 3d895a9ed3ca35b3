using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Resistance;

/// <summary>
/// Class ResistanceCalibrationModel.
/// Implements the <see cref="ICalibrationModel" />
/// </summary>
/// <seealso cref="ICalibrationModel" />
internal sealed class ResistanceCalibrationModel : ICalibrationModel
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ResistanceCalibrationModel" /> class.
	/// </summary>
	/// <param name="calibrationPoints">Калибровочные точки.</param>
	/// <param name="totalChannelsCount">Общее количество каналов в приборе.</param>
	/// <exception cref="ArgumentNullException">calibrationPoints - отсутствуют данные для калибровки.</exception>
	public ResistanceCalibrationModel ( IEnumerable<CalibrationPoint> calibrationPoints, int totalChannelsCount )
	{
		// A null point set fails here at once, but an empty one is accepted.
		CalibrationPoints = calibrationPoints ?? throw new ArgumentNullException ( nameof ( calibrationPoints ) );
		TotalChannelsCount = totalChannelsCount;
		// Starts empty rather than null, so callers can enumerate before any channel is chosen.
		SelectedChannels = Enumerable.Empty<int> ();
	}

	/// <summary>
	/// Gets or sets the filter time.
	/// </summary>
	/// <value>The filter time.</value>
	public float FilterTime { get; set; } = 1f;

	/// <summary>
	/// Калибровочные точки.
	/// </summary>
	/// <value>Калибровочные точки.</value>
	public IEnumerable<CalibrationPoint> CalibrationPoints { get; }

	/// <summary>
	/// Выбранные каналы - по одному нужно из 2х (8/4) каналов.
	/// </summary>
	/// <value>Выбранные каналы.</value>
	public IEnumerable<int> SelectedChannels { get; set; }

	/// <summary>
	/// Same filter bounds as the voltage and current models; FilterTime itself is not clamped to
	/// them.
	/// </summary>
	public float FilterMaxValue => 60f;
	public float FilterMinValue => 0.1f;
	/// <summary>
	/// Gets the total channels count.
	/// </summary>
	/// <value>Общее количество каналов в приборе.</value>
	public int TotalChannelsCount { get; }

	/// <summary>
	/// Returns a <see cref="string" /> that represents this instance.
	/// </summary>
	/// <returns>A <see cref="string" /> that represents this instance.</returns>
	public override string ToString () => Resources.Calibration_PR100ResistanceSignal;
}
