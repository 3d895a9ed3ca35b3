/*
 * Records one changed parameter property of a named container into the device model's container
 * differences. It either merges the change into the existing entry for that container or starts a
 * new entry.
 */
using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.DeviceContainersVer2.ValueObjects;


// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <inheritdoc cref="IUpdateStoreModelService"/>
internal sealed class UpdateContainerStoreModelService : IUpdateStoreModelService
{
    private readonly DeviceModel _deviceModel;

    public UpdateContainerStoreModelService(DeviceModel model)
    {
        _deviceModel = model;
    }
    
    public void Update(string containerName, int parameterUId, string propertyName, string value)
    {
        // Container names match case-insensitively, and only the first matching model is used.
        var containerModel = _deviceModel.ContainerDifferences
            .OfType<IContainerModel>()
            .FirstOrDefault(item => string.Equals(item.ContainerName, containerName, StringComparison.OrdinalIgnoreCase));

        var changedNodeValue = new DescriptionNodeValue(parameterUId, propertyName, value);

        if (containerModel != null)
        {
            // The entry is replaced rather than edited: the old model is removed and the result of
            // ConcatenateNodeValues is added in its place.
            _deviceModel.ContainerDifferences.Remove((IModelInfo) containerModel);
            _deviceModel.ContainerDifferences.Add((IModelInfo) containerModel.ConcatenateNodeValues(changedNodeValue));
        }
        else
        {
            // When no entry exists yet, a new ContainerChanges holding just this one value is
            // added.
            _deviceModel.ContainerDifferences.Add((IModelInfo) new ContainerChanges(containerName,
                new[] { changedNodeValue }));
        }
    }
}
