/*
 * Stores a string index for each id and loads it back as a nullable int.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IStringIndexRepository
{
	void Store(Guid parameterGuid, int stringIndex);
	int? LoadByVariableInfoUniqueId(Guid parameterGuid);
}
