/*
 * Stores remote variable models under a device id, with lookup and removal by variable and device
 * id; one lookup uses the variable id alone.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

public interface IRemoteVariableModelRepository
{
    RemoteVariableModel Load(Guid variableUniqueId, Guid deviceUniqueId);
    void Store(
        RemoteVariableModel model, 
        Guid deviceUniqueId);
    void RemoveByUniqueId(Guid variableUniqueId, Guid deviceUniqueId);

    IEnumerable<RemoteVariableModel> LoadAll(Guid deviceUniqueId);
    RemoteVariableModel LoadByVariableModelUniqueIdOnly(Guid variableUniqueId);
}
