/*
 * Caches RS-485 interface models by unique id, taken from the settings repository's top-level
 * list. Lookups try the dictionary first. A miss rescans the list and stores any match, so
 * interfaces added after construction are found, while removed ones are still returned from the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AQteck.InterfaceRs485.Models;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public sealed class Rs485InterfaceRepository : IRs485InterfaceRepository
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly Dictionary<Guid, BaseInterfaceRs485Model> _interfaces;


    internal Rs485InterfaceRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _projectSettingsModelRepo = projectSettingsModelRepo;

        // Unlike GetRs485Interfaces, this reads GetAll directly and keeps only
        // BaseInterfaceRs485Model instances. Duplicate UniqueIds make ToDictionary throw.
        _interfaces = projectSettingsModelRepo.GetAll()
            .OfType<BaseInterfaceRs485Model>().ToDictionary(item => item.UniqueId);
    }

    public IRs485InterfaceInfo GetByUniqueId(Guid interfaceUId)
    {
        if (_interfaces.TryGetValue(interfaceUId, out var res))
        {
            return res;
        }
        // This is the same filter the constructor uses, so the only new hits are models added to
        // the repository since then.
        var inter = GetInterfaces().FirstOrDefault(item => Equals(item.UniqueId, interfaceUId));
        if (inter != null) { _interfaces.Add(inter.UniqueId, inter); }
        return inter;
    }

    private IEnumerable<BaseInterfaceRs485Model> GetInterfaces()
    {
        return _projectSettingsModelRepo.GetAll().OfType<BaseInterfaceRs485Model>();
    }
}
