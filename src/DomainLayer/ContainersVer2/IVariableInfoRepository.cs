/*
 * Read-only access to variable descriptors: all of them, one by unique id, or one by real variable
 * location within a program. It also gives lists of additional variables and remote network
 * variables.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IVariableInfoRepository
{
	IEnumerable<BaseAdditionalVariable> GetAdditionalVariables();
	IEnumerable<RemoteNetworkVariableInfo> GetRemoteNetworkVariables();
	BaseVariableInfo GetByUniqueId(Guid uniqueId);
	BaseVariableInfo GetByRealVariableLocation(VariableLocation location, ProgramCode program);
	IEnumerable<BaseVariableInfo> GetAll();
}
