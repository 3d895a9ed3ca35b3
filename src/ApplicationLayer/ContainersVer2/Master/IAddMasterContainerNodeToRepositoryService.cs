/*
 * Adds a master container node to a repository, built from either a remote network variable or a
 * variable used as a command.
 */
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IAddMasterContainerNodeToRepositoryService
{
    void AddByRemoteVariable(RemoteNetworkVariableInfo variableInfo);
    void AddByVariableAsCommand(BaseVariableInfo variableInfo);
}
