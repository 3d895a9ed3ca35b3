/*
 * Holds the project's settings models. It can add, check, remove and clear them, remove all of one
 * type or all mapping parameter models, and return one model of a type. Typed views give the main
 * device instance, device instances, extension modules, and RS485 interfaces and devices.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.UnitOfWork;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer;

public interface IProjectSettingsModelRepository
{
    void Add(IModelInfo modelInfo, ISession session = null);
    void AddIfNotExistByType(IModelInfo model);
    IEnumerable<IModelInfo> GetAll();
    TModel GetOnlyOneModel<TModel>() where TModel : IModelInfo;
    void RemoveMappingParameterModels();
    void RemoveAllByType(Type modelType);
    void Remove(IModelInfo model);
    void Clear();
    bool Contains(IModelInfo modelInfo);
    IEnumerable<IDeviceModuleModelInfo> GetDeviceExtensionModels();
    DeviceModel GetMainDeviceInstance();
    IDeviceInstance GetDeviceInstancelById(Guid deviceInstanceUId);
    IEnumerable<IDeviceInstance> GetAllDeviceInstances();
    IEnumerable<IRs485InterfaceInfo> GetRs485Interfaces();
    IEnumerable<IRs485DeviceInfo> GetRs485Devices();
}
