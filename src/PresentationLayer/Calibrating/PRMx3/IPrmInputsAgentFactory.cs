/*
 * Creates PrmInputsCalibrationManager instances in a dictionary keyed by int from an
 * AnalogInputsModel.
 */
using ProgramRelayFBD.Calibrating.PR200.Models;
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3
{
    public interface IPrmInputsAgentFactory
    {
        IDictionary<int, PrmInputsCalibrationManager> CreateManagers(AnalogInputsModel model);
    }
}
