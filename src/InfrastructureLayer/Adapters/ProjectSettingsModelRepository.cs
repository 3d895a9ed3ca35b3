/*
 * Keeps the project's model objects in one in-memory list and answers typed queries over it. Add
 * can be tied to a unit-of-work session so that a rollback removes the item again; the other
 * removals and Clear act at once. Lookups filter by runtime type or interface. Those using
 * SingleOrDefault return default when nothing matches and throw InvalidOperationException when
 * more than one does. GetAll returns the live list, so callers also see later changes.
 */
using Owen.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.General.UnitOfWork;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public class ProjectSettingsModelRepository : IProjectSettingsModelRepository
{
    private readonly List<IModelInfo> _modelInfos;

    public ProjectSettingsModelRepository()
    {
        _modelInfos = new List<IModelInfo>();
    }

    public void Add(IModelInfo modelInfo, ISession session = null)
    {
        _modelInfos.Add(modelInfo);
        // The rollback captures this exact instance and removes its first occurrence. Without a
        // session, the addition cannot be rolled back.
        session?.RegisterRollbackAction(() => { _modelInfos.Remove(modelInfo); });
    }

    public void AddIfNotExistByType(IModelInfo model)
    {
        var modelType = model.GetType();
        // Only an exact runtime type match counts, so an instance of a subclass does not block the
        // add. The add also passes no session, so it is never rolled back.
        if (_modelInfos.All(item => item.GetType() != modelType))
        {
            Add(model);
        }
    }

    public IEnumerable<IModelInfo> GetAll()
    {
        return _modelInfos;
    }

    public TModel GetOnlyOneModel<TModel>() where TModel : IModelInfo
    {
        return _modelInfos.OfType<TModel>().SingleOrDefault();
    }

    public void RemoveMappingParameterModels()
    {
        // The is test removes subclasses too, unlike RemoveAllByType, which needs an exact type
        // match.
        _modelInfos.RemoveAll(item => item is MappingParameterStoreModel);
    }

    public void RemoveAllByType(Type modelType)
    {
        _modelInfos.RemoveAll(item => item.GetType() == modelType);
    }

    public void Remove(IModelInfo model)
    {
        _modelInfos.Remove(model);
    }

    public void Clear()
    {
        _modelInfos.Clear();
    }

    public bool Contains(IModelInfo modelInfo)
    {
        return _modelInfos.IndexOf(modelInfo) >= 0;
    }

    /// <summary>
    /// Методы, ориентированные на DeviceInstances
    /// </summary>
    public IEnumerable<IDeviceModuleModelInfo> GetDeviceExtensionModels()
    {
        return _modelInfos.OfType<IDeviceModuleModelInfo>();
    }

    public DeviceModel GetMainDeviceInstance()
    {
        return _modelInfos.OfType<DeviceModel>().SingleOrDefault();
    }

    public IDeviceInstance GetDeviceInstancelById(Guid deviceInstanceUId)
    {
        // If two device instances share an id, SingleOrDefault throws instead of picking one.
        return _modelInfos.OfType<IDeviceInstance>().SingleOrDefault(item => Equals(item.UniqueId, deviceInstanceUId));
    }

    public IEnumerable<IDeviceInstance> GetAllDeviceInstances()
    {
        return _modelInfos.OfType<IDeviceInstance>();
    }

    /// <summary>
    /// Методы, ориентированные на COM-интерфейсы
    /// </summary>
    public IEnumerable<IRs485InterfaceInfo> GetRs485Interfaces()
    {
        return _modelInfos.GetAllModelInfos().OfType<IRs485InterfaceInfo>();
    }

    public IEnumerable<IRs485DeviceInfo> GetRs485Devices()
    {
        return _modelInfos.GetAllModelInfos().OfType<IRs485DeviceInfo>();
    }

}
