/*
 * Keeps mapping parameters keyed by variable unique id, with store, load, contains, remove and
 * clear. It also answers queries over all entries: parameter names, unique parameter paths and
 * snapshots of enum-typed mappings.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IMappingParameterRepository
{
    void Store(Guid variableId, MappingParameter data);
    void RemoveByVariableUniqueId(Guid variableId);
    MappingParameter LoadByVariableUniqueId(Guid variableId);
    /// <summary>
    /// A lookup by real variable location also needs a variable info repository and the program.
    /// </summary>
    MappingParameter LoadByRealVariableAddress(VariableLocation variableLocation, IVariableInfoRepository variableInfoRepo, ProgramCode program);
    IEnumerable<string> LoadParameterNames();
    IEnumerable<string> LoadUniqueParameterPaths();
    IEnumerable<MappingParameterSnapshot> LoadParametersWithEnumMappingType();
    void Clear();

    bool ContainsByVariableUniqueId(Guid variableGuid);
}
