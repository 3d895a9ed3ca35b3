/*
 * Builds one PrmInputsCalibrationManager per channel of the model, keyed by channel number, with
 * every manager sharing the model's converted sensor type and the same settings. A repeated
 * channel makes ToDictionary throw ArgumentException, and an unsupported type or out-of-range
 * channel throws from the manager constructor.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Calibrating.PR200.Models;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

public class PrmInputsAgentFactory : IPrmInputsAgentFactory
{
    internal PrmInputsAgentFactory(IPrmInputsCalibrationSettings settings)
    {
        _settings = settings;
    }

    public IDictionary<int, PrmInputsCalibrationManager> CreateManagers(AnalogInputsModel model)
    {
        return model.Channels
            .Select(channel => new
            {
                manager = new PrmInputsCalibrationManager(PRM3InputsSettings.ConvertEnumType(model.TypeSensor),
                    channel, _settings),
                index = channel
            })
            .ToDictionary(tuple => tuple.index, tuple => tuple.manager);
    }

    private readonly IPrmInputsCalibrationSettings _settings;
}
