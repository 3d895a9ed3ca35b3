/*
 * Pairs simulation variable infos with real variables: stores pairs, looks up by real variable or
 * unique id, lists all with or without values, and clears.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface ISimulationVariableRepository
{
    void Store(BaseVariableInfo variableInfo, BaseVariable realVariable);

    BaseVariableInfo GetByRealVariable(BaseVariable variable);

    BaseVariableInfo GetByUniqueId(Guid variableUId);

    IEnumerable<BaseVariableInfo> GetAll();

    IEnumerable<(BaseVariableInfo info, object value)> GetAllWithValues();

    void Clear();
}
