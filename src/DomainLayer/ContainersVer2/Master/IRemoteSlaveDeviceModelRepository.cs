/*
 * Adds, removes and finds remote slave device models by device id. It also lists all of them or
 * only those on a named interface.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

public interface IRemoteSlaveDeviceModelRepository
{
    RemoteSlaveDeviceModel GetByUniqueId(Guid deviceUniqueId);
    
    void Add(RemoteSlaveDeviceModel model);
    void RemoveByDeviceUId(Guid deviceUniqueId);
    
    IEnumerable<RemoteSlaveDeviceModel> GetAll();

    IEnumerable<RemoteSlaveDeviceModel> GetByInterfaceName(string interfaceName);
}
