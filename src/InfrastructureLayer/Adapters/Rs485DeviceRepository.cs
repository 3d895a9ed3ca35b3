/*
 * Looks up RS-485 devices by unique id through a dictionary cache that is filled from the project
 * settings repository at construction. A miss rescans the repository and caches any hit, so
 * devices added later are found on their first lookup. Removed devices are still returned from the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public sealed class Rs485DeviceRepository : IRs485DeviceRepository
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly Dictionary<Guid, IRs485DeviceInfo> _devices;


    internal Rs485DeviceRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _projectSettingsModelRepo = projectSettingsModelRepo;

        // Two devices with the same UniqueId make ToDictionary throw, so construction fails.
        _devices = projectSettingsModelRepo.GetRs485Devices()
            .ToDictionary(item => item.UniqueId);
    }

    public IRs485DeviceInfo GetByUniqueId(Guid deviceUId)
    {
        if (_devices.TryGetValue(deviceUId, out var res))
        {
            return res;
        }
        // A miss is not cached, so every lookup of an unknown id repeats the full scan.
        var device = _projectSettingsModelRepo.GetRs485Devices().FirstOrDefault(item => Equals(item.UniqueId, deviceUId));
        if (device != null) { _devices.Add(device.UniqueId, device); }
        return device;
    }
}
