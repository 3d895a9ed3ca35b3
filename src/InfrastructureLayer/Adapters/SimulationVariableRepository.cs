/*
 * Maps each simulator variable to its info record. A lookup by variable is a dictionary hit, and a
 * lookup by unique id scans every value.
 */
using ProgramRelayFBD.ApplicationLayer.Simulation;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal sealed class SimulationVariableRepository : ISimulationVariableRepository
{
    /// <summary>
    /// Dictionary.Add throws ArgumentException if the same variable is stored twice without a Clear
    /// in between.
    /// </summary>
    public void Store(BaseVariableInfo variableInfo, BaseVariable realVariable) => _variableInfos.Add(realVariable, variableInfo);
    public BaseVariableInfo? GetByRealVariable(BaseVariable variable) => _variableInfos.TryGetValue(variable, out var info) ? info : null;  

    public IEnumerable<BaseVariableInfo> GetAll() => _variableInfos.Values;

    public void Clear() => _variableInfos.Clear();

    public BaseVariableInfo? GetByUniqueId(Guid variableUId) => _variableInfos.Values.FirstOrDefault(item => Equals(item.UniqueId, variableUId));

    /// <summary>
    /// Each pair reads the variable's current ValueSimulator, boxed to object, when the sequence is
    /// enumerated.
    /// </summary>
    public IEnumerable<(BaseVariableInfo info, object value)> GetAllWithValues() => _variableInfos.Select(item => (item.Value, (object)item.Key.ValueSimulator));

    private readonly Dictionary<BaseVariable, BaseVariableInfo> _variableInfos = new();
}
