/*
 * Holds the settings for the calibration mode whose display name is the CDM signal resource. It
 * keeps the given calibration points and two channel counts. It also carries the user's selected
 * channels and a filter time that starts at 1, with fixed limits of 0.1 and 60.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    internal sealed class CdmCalibrationModel : ICalibrationModel
    {
        public CdmCalibrationModel(IEnumerable<CalibrationPoint> calibrationPoints, int calibrationChannelsCount,
            int totalChannels)
        {
            CalibrationPoints = calibrationPoints ?? throw new ArgumentNullException(nameof(calibrationPoints));
            // TotalChannelsCount takes the calibration channel count, while the device-wide analog
            // count goes to AllAnalogChannelsOnDevice.
            TotalChannelsCount = calibrationChannelsCount;
            AllAnalogChannelsOnDevice = totalChannels;
        }

        public IEnumerable<CalibrationPoint> CalibrationPoints { get; }

        /// <summary>
        /// Starts as an empty sequence rather than null, so it can be enumerated before the user
        /// picks channels.
        /// </summary>
        public IEnumerable<int> SelectedChannels { get; set; } = Enumerable.Empty<int>();

        public int TotalChannelsCount { get; }

        public float FilterTime { get; set; } = 1;

        /// <summary>
        /// These limits are only reported; FilterTime is not checked against them here.
        /// </summary>
        public float FilterMaxValue => 60;

        public float FilterMinValue => 0.1f;

        public int AllAnalogChannelsOnDevice { get; }

        public override string ToString() => Resources.Calibration_CdmSignal;
    }
}
