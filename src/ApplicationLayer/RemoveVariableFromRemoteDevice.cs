/*
 * Removes the first remote variable, across all remote slave device models in the repository,
 * whose VariableId matches the given id. Each match is paired with its owning model, and removal
 * goes through that variable's own UniqueId.
 */
namespace ProgramRelayFBD.ApplicationLayer;

using System;
using DomainLayer.Entities;
using DomainLayer.ContainersVer2.Master;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public sealed class RemoveVariableFromRemoteDevice
{
    private readonly IRemoteSlaveDeviceModelRepository _deviceModelRepository;

    internal RemoveVariableFromRemoteDevice(IRemoteSlaveDeviceModelRepository deviceModelRepository)
    {
        _deviceModelRepository = deviceModelRepository ?? throw new ArgumentNullException(nameof(deviceModelRepository));
    }

    public void Remove(Guid variableUId)
    {
        // With no match, FirstOrDefault yields the default tuple, a null model and Guid.Empty, so
        // nothing is removed and no exception is raised.
        var (deviceModel, variableIndex) = _deviceModelRepository.GetAll()
                                                .SelectMany(item => GetVariableModelByVariableInfoUId(variableUId, item))
                                                .FirstOrDefault();

        if (deviceModel != null || variableIndex != default)
        {
            // A removal count of zero or less is treated as failure.
            if (deviceModel!.RemoveVariableModelByUniqueId(variableIndex) <= 0)
            {
                throw new InvalidOperationException();
            }
        }
    }

    private static IEnumerable<(RemoteSlaveDeviceModel, Guid)> GetVariableModelByVariableInfoUId(Guid variableInfoUId, RemoteSlaveDeviceModel deviceModel)
    {
        return deviceModel.GetDeviceVariables().OfType<RemoteVariableModel>()
            .Where((item) => object.Equals(item.VariableId, variableInfoUId))
            .Select((item) => (deviceModel, item.UniqueId));
    }
}
