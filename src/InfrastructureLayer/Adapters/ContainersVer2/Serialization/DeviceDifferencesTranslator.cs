/*
 * Converts device-difference models to and from their serializable store form, choosing the
 * conversion by the runtime type of the argument. Container models become container-change store
 * models that hold the container name and a snapshot of each value. Linker store models serve on
 * both sides and pass through unchanged.
 */
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using System;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;

public sealed class DeviceDifferencesTranslator
{
    internal static BaseDeviceDifferencesStoreModel To(IModelInfo modelInfo)
    {
        // Any other type, including another IModelInfo implementation, throws
        // NotSupportedException naming that type's full name.
        return modelInfo switch
        {
            IContainerModel containerModel => new ContainerChangesStoreModel
            {
                ContainerName = containerModel.ContainerName,
                ValueModels = containerModel.GetValues().Select(item => DescriptionNodeValueStoreModel.From(item.CreateSnapshot())).ToArray()
            },
            LinkerStoreModel linkerStoreModel => linkerStoreModel,
            _ => throw new NotSupportedException(modelInfo.GetType().FullName)
        };
    }

    /// <summary>
    /// Rebuilds domain container changes from the difference snapshot the store model creates, and
    /// throws NotSupportedException for any other store type.
    /// </summary>
    internal static IModelInfo From(BaseDeviceDifferencesStoreModel storeModel)
    {
        return storeModel switch
        {
            ContainerChangesStoreModel containerChanges => ContainerChanges.FromSnapshot(containerChanges.CreateDifferenceSnapshot()),
            LinkerStoreModel settingsModel => settingsModel,
            _ => throw new NotSupportedException(storeModel.GetType().FullName),
        };
    }
}
