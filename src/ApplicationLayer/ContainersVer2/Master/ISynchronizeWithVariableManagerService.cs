/*
 * Keeps a variable manager in step with remote variable models: adds them one at a time, removes
 * them as a batch.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface ISynchronizeWithVariableManagerService
{
    void AddNewVariable(RemoteVariableModel model);

    void RemoveVariables(IEnumerable<RemoteVariableModel> models);
}
