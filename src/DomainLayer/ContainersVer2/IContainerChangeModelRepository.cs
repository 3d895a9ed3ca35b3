/*
 * Persists container change models keyed by device instance id and loads them all or by container
 * name. It also records linker changes, which can be read back across all devices at once.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using Owen.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IContainerChangeModelRepository
{
    void Store(IEnumerable<IContainerModel> models, Guid deviceInstanceUId);
    IEnumerable<IContainerModel> LoadAllByDeviceInstanceId(Guid deviceInstanceUId);
    IContainerModel LoadByContainerName(string containerName, Guid deviceInstanceUId);
    void StoreLinkerChange(LinkerChange linkerChangesModel, Guid deviceInstanceUId);
    IEnumerable<LinkerChange> LoadLinkerChangesFromAllDevices();
    /// <summary>
    /// Rolling-back models are stored as whole objects but removed by device instance id and
    /// container name.
    /// </summary>
    void StoreRollingBackContainerModel(RollingBackContainerModel models);
    void RemoveRollingBackContainerModel(Guid deviceInstanceUid, string containerName);
}
