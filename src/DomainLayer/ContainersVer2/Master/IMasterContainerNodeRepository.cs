/*
 * Indexes variable-describing nodes by variable location. A node can be found by location, by
 * remote network variable, or by a variable used as a command, and all nodes can be listed.
 */
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

public interface IMasterContainerNodeRepository
{
    void AddNode(NodeThatDescribeVariable node, VariableLocation variableLocation);
    
    NodeThatDescribeVariable GetByRemoteVariable(
        RemoteNetworkVariableInfo variableInfo);
    
    NodeThatDescribeVariable GetByVariableAsCommand(
        BaseVariableInfo variableInfo);
    
    NodeThatDescribeVariable GetByVariableLocation(
        VariableLocation location);
    
    bool ContainsByVariableLocation(VariableLocation variableLocation);

    IEnumerable<NodeThatDescribeVariable> GetAll();
}
