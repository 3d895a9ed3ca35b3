/*
 * Keeps per-device change records in the ContainerDifferences list of a device instance taken from
 * the project settings repository, and reads them back. That one list holds container models,
 * LinkerStoreModel records and RollingBackContainerModel records side by side. Each store method
 * removes only its own kind of earlier entries before adding new ones, so the other kinds survive.
 * Loads filter or convert entries on the fly instead of keeping a copy, so every call sees the
 * list as it is at that moment.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;

internal sealed class ContainerChangeModelRepository : IContainerChangeModelRepository
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

    public ContainerChangeModelRepository(IProjectSettingsModelRepository projectSettingsModelRepository)
    {
        _projectSettingsModelRepository = projectSettingsModelRepository;
    }

    public void Store(IEnumerable<IContainerModel> models, Guid deviceInstanceUId)
    {
        // A missing device instance raises InvalidOperationException before the list is touched,
        // so nothing is partly replaced.
        var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) 
                             ?? throw new InvalidOperationException();
        var extensionModules = deviceInstance.ContainerDifferences;
        // The matches are copied with ToList because removing from the list while enumerating it
        // would throw. Every IContainerModel entry is dropped, not only those named in models, so
        // the new set fully replaces the old one.
        var previousChanges = extensionModules.OfType<IContainerModel>().ToList();
        foreach (var change in previousChanges)
        {
            extensionModules.Remove((IModelInfo)change);
        }
        // Each model must also implement IModelInfo, or Cast throws InvalidCastException during
        // AddRange.
        extensionModules.AddRange(models.Cast<IModelInfo>());
    }
    
    /// <summary>
    /// As an iterator this does nothing until enumerated, so the InvalidOperationException for an
    /// unknown device surfaces on the first MoveNext, not at the call.
    /// </summary>
    public IEnumerable<IContainerModel> LoadAllByDeviceInstanceId(Guid deviceInstanceUId)
    {
        var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) 
                             ?? throw new InvalidOperationException();
        var settings = new DescriptionNodeValueWithParameterNameSpecification();
        foreach (var changingContainer in deviceInstance.ContainerDifferences.OfType<IContainerModel>())
        {
            // Values satisfying DescriptionNodeValueWithParameterNameSpecification are kept out of
            // the result; a container with none is returned unchanged.
            var descriptionNodeValues = changingContainer.GetValues().Where(item => settings.IsSatisfied(item)).ToList();
            if (descriptionNodeValues.Count == 0)
            {
                yield return changingContainer;
            }
            else
            {
                // The rest are wrapped in a new ContainerChanges. Example: values A and B with
                // only B matching yield ContainerChanges holding A; if both match, the container
                // is skipped.
                var sameDescriptionNodeValues = changingContainer.GetValues().Except(descriptionNodeValues).ToList();
                if (sameDescriptionNodeValues.Any())
                {
                    yield return new DomainLayer.ContainersVer2.ValueObjects.ContainerChanges
                    (changingContainer.ContainerName, sameDescriptionNodeValues);
                }
            }
        }
    }
    
    public IContainerModel LoadByContainerName(string containerName, Guid deviceInstanceUId)
    {
        // The name comparison is ordinal; null is returned when nothing matches, and
        // SingleOrDefault throws if two containers share the name.
        return LoadAllByDeviceInstanceId(deviceInstanceUId).SingleOrDefault(item =>
            string.Equals(item.ContainerName, containerName));
    }

    public void StoreLinkerChange(LinkerChange linkerChangesModel, Guid deviceInstanceUId)
    {
        var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) 
                             ?? throw new InvalidOperationException();
        var extensionModules = deviceInstance.ContainerDifferences;
        // Only stored records equal to the new change in all five fields (parameter id, container
        // name, modifier, value, action) are removed, so storing the same change twice leaves one
        // record.
        var previousChanges = FindPreviousChanges(linkerChangesModel, extensionModules.OfType<LinkerStoreModel>()).ToList();
        foreach (var oldChange in previousChanges)
        {
            extensionModules.Remove(oldChange);
        }

        extensionModules.Add(LinkerStoreModel.From(linkerChangesModel));
    }

    public IEnumerable<LinkerChange> LoadLinkerChangesFromAllDevices()
    {
        // Linker records from every device instance are flattened and mapped back to LinkerChange;
        // the query runs lazily when enumerated.
        return _projectSettingsModelRepository.GetAllDeviceInstances()
            .SelectMany(item => item.ContainerDifferences)
            .OfType<LinkerStoreModel>()
            .Select(item => new LinkerChange
            (
                new ModifierEntry(item.Modifier, item.Value),
                new ParameterLocation(item.ContainerName, item.ParameterId),
                item.Action
            ));
    }
    
    public void StoreRollingBackContainerModel(RollingBackContainerModel model)
    {
        var storeModelCollection = _projectSettingsModelRepository
            .GetDeviceInstancelById(model.DeviceInstanceUId)
            .ContainerDifferences;
        
        // Removing before adding keeps at most one rolling-back record per device and container
        // name.
        RemoveRollingBackModel(model.DeviceInstanceUId, model.ContainerName, storeModelCollection);
        storeModelCollection.Add(model);
    }

    public void RemoveRollingBackContainerModel(Guid deviceInstanceUid, string containerName)
    {
        var storeModelCollection = _projectSettingsModelRepository
            .GetDeviceInstancelById(deviceInstanceUid)
            .ContainerDifferences;
        
        RemoveRollingBackModel(deviceInstanceUid, containerName, storeModelCollection);
    }

    private static IEnumerable<LinkerStoreModel> FindPreviousChanges(LinkerChange newChange, IEnumerable<LinkerStoreModel> storedChanges)
    {
        return storedChanges.Where(item => 
            item.ParameterId == newChange.ParameterLocation.ParameterId 
            && string.Equals(item.ContainerName, newChange.ParameterLocation.ContainerName, StringComparison.InvariantCulture) 
            && string.Equals(item.Modifier, newChange.Modifier.Modifier, StringComparison.InvariantCulture) 
            && string.Equals(item.Value, newChange.Modifier.Value, StringComparison.InvariantCulture)
            && item.Action == newChange.Action);
    }

    private static void RemoveRollingBackModel(
        Guid deviceInstanceUid, 
        string containerName, 
        ICollection<IModelInfo> storeModelCollection)
    {
        // Records match on both their stored device id and container name, and are materialised
        // before removal so the collection is not changed mid-enumeration.
        var rollingBackModels =
            storeModelCollection
                .OfType<RollingBackContainerModel>()
                .Where(item => item.DeviceInstanceUId == deviceInstanceUid
                               && string.Equals(item.ContainerName, containerName, StringComparison.InvariantCulture))
                .ToList();
        foreach (var item in rollingBackModels)
        {
            storeModelCollection.Remove(item);
        }
    }
}
