using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Voltage;

/// <summary>
/// Class VoltageCalibrationModel.
/// Implements the <see cref="ICalibrationModel" />
/// </summary>
/// <seealso cref="ICalibrationModel" />
internal sealed class VoltageCalibrationModel : ICalibrationModel
{
	/// <summary>
	/// Initializes a new instance of the <see cref="VoltageCalibrationModel" /> class.
	/// </summary>
	/// <param name="calibrationPoints">Калибровочные точки.</param>
	/// <param name="totalChannelsCount">Общее количество каналов в приборе.</param>
	/// <exception cref="ArgumentNullException">calibrationPoints - отсутствуют данные для калибровки.</exception>
	public VoltageCalibrationModel ( IEnumerable<CalibrationPoint> calibrationPoints, int totalChannelsCount )
	{
		// A null point set fails here at once, but an empty one is accepted.
		CalibrationPoints = calibrationPoints ?? throw new ArgumentNullException ( nameof ( calibrationPoints ) );
		TotalChannelsCount = totalChannelsCount;
		// Starts with no channels chosen, so SelectedChannels is never null until a caller sets
		// it.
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
	/// Выбранные каналы - по одному нужно из 4х (32/16) каналов.
	/// </summary>
	/// <value>Выбранные каналы.</value>
	public IEnumerable<int> SelectedChannels { get; set; }

	/// <summary>
	/// Upper limit of the allowed filter time, shared with the current and resistance models.
	/// </summary>
	public float FilterMaxValue => 60f;

	/// <summary>
	/// Lower limit; the default FilterTime of 1 lies inside 0.1 to 60.
	/// </summary>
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
	public override string ToString () => Resources.String305;
}
