/*
 * Serializable form of an extension module's settings, converted to and from
 * DeviceExtensionModelSnapshot. From copies the fields one by one and translates the container
 * differences forward. CreateDeviceExtensionModelSnapshot runs the reverse translation through
 * DeviceDifferencesTranslator.From.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using System;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class DeviceExtensionStoreModel : BaseProjectSettingStoreModel
{
    public Guid UniqueId { get; init; }
    public string Name { get; init; }
    public string HardwareDev { get; init; }
    public uint SlotNumber { get; init; }
    public Guid[] InputIdentificators { get; init; }
    public Guid[] OutputIdentificators { get; init; }
    
    public BaseDeviceDifferencesStoreModel[] ContainerDifferences { get; init; }

    /// <summary>
    /// Fixed value 9, reported through the base store model's Discriminator for this subtype.
    /// </summary>
    public override int Discriminator => 9;

    /// <summary>
    /// ToArray gives the store model its own identifier arrays. Every container difference goes
    /// through DeviceDifferencesTranslator.To, which throws NotSupportedException for an
    /// unsupported type.
    /// </summary>
    internal static DeviceExtensionStoreModel From(DeviceExtensionModelSnapshot snapshot)
    {
        return new DeviceExtensionStoreModel
        {
            UniqueId = snapshot.UniqueId,
            HardwareDev = snapshot.HardwareDev,
            Name = snapshot.Name,
            SlotNumber = snapshot.SlotNumber,
            InputIdentificators = snapshot.InputIdentificators.ToArray(),
            OutputIdentificators = snapshot.OutputIdentificators.ToArray(),
            ContainerDifferences = snapshot.ContainerDifferences.Select(DeviceDifferencesTranslator.To).ToArray()
        };
    }
    
    public DeviceExtensionModelSnapshot CreateDeviceExtensionModelSnapshot()
    {
        // The identifier arrays are passed without copying. Select is deferred, so each difference
        // goes through DeviceDifferencesTranslator.From only when the sequence is enumerated, and
        // a null ContainerDifferences throws ArgumentNullException here.
        return new DeviceExtensionModelSnapshot(UniqueId,
                                                  Name,
                                                  HardwareDev,
                                                  SlotNumber,
                                                  InputIdentificators,
                                                  OutputIdentificators,
                                                  ContainerDifferences.Select(DeviceDifferencesTranslator.From));
    }
}
