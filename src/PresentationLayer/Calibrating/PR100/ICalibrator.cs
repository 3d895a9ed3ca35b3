using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100
{
    /// <summary>
    /// Calibration as ordered steps, each with a description and group, plus cancel and error
    /// recovery actions.
    /// </summary>
    internal interface ICalibrator
    {
        Action CancelCalibration { get; }
        Action ErrorRestore { get; }
        IEnumerable<(Action action, string description, int group)> Steps { get; }
    }
}
