/*
 * Stores additional variables and looks them up by variable info id, separately for input and
 * output, and checks whether an output exists. Clear empties the store.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IAdditionalVariableRepository
{
    BaseAdditionalVariable LoadInputVariableByVariableInfo(Guid variableUniqueId);
    BaseAdditionalVariable LoadOutputVariableByVariableInfo(Guid variableUniqueId);
    bool ContainsAdditionalOutputForVariableInfo(Guid variableInfoUId);
    void Store(BaseAdditionalVariable additionalVariable);
    void Clear();
}
