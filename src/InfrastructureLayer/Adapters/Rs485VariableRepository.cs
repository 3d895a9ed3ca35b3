/*
 * Indexes the variables of every RS-485 device by VariableId, flattening each device's variable
 * list. Lookups try the dictionary first. A miss re-flattens all devices and caches any match, so
 * variables added after construction are found, while removed ones are still returned from the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public sealed class Rs485VariableRepository : IRs485VariableRepository
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly Dictionary<Guid, IRs485VariableInfo> _variables;

    internal Rs485VariableRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _projectSettingsModelRepo = projectSettingsModelRepo;

        // The same VariableId appearing in two devices makes ToDictionary throw, so construction
        // fails.
        _variables = GetRs485Variables()
            .ToDictionary(item => item.VariableId);
    }

    public IRs485VariableInfo GetByUniqueId(Guid variableModelUId)
    {
        if (_variables.TryGetValue(variableModelUId, out var v))
        {
            return v;
        }

        // Misses are not cached, so each lookup of an unknown id walks every device's variables
        // again.
        var variableRs485Model = GetRs485Variables().FirstOrDefault(item => Equals(item.VariableId, variableModelUId));
        if (variableRs485Model != null) _variables.Add(variableRs485Model.VariableId, variableRs485Model);
        return variableRs485Model;
    }

    private IEnumerable<IRs485VariableInfo> GetRs485Variables()
    {
        return _projectSettingsModelRepo.GetRs485Devices().SelectMany(item => item.GetDeviceVariables());
    }
}
