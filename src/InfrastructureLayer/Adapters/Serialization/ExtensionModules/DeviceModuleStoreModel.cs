/*
 * Holds a device module's settings in storable form, as one kind of project setting. Its
 * discriminator is 8, which lets a polymorphic reader choose this type. From copies each field of
 * a DeviceModuleModelSnapshot, and CreateDeviceModuleModelSnapshot passes the same fields back to
 * build a new snapshot, so one call reverses the other.
 */
using AQteck.DeviceModules.Models;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ExtensionModules;

public class DeviceModuleStoreModel : BaseProjectSettingStoreModel
{
    public Guid UniqueId { get; init; }

    public string HardwareDev { get; init; } = null!;

    public uint SlotNumber { get; init; }

    public Guid[] InputIdentificators { get; init; } = null!;

    public Guid[] OutputIdentificators { get; init; } = null!;

    public string Name { get; init; } = null!;

    public Guid StatusVariableUId { get; init; }

    /// <summary>
    /// This value must stay unique among the project setting store kinds, or stored modules would
    /// be read back as another setting type.
    /// </summary>
    public override int Discriminator => 8;

    internal static DeviceModuleStoreModel From(DeviceModuleModelSnapshot snapshot) =>
        new()
        {
            HardwareDev = snapshot.HardwareDev,
            Name = snapshot.Name,
            InputIdentificators = snapshot.InputIdentificators,
            OutputIdentificators = snapshot.OutputIdentificators,
            SlotNumber = snapshot.SlotNumber,
            StatusVariableUId= snapshot.StatusVariableUId,
            UniqueId = snapshot.UniqueId
        };

    /// <summary>
    /// Arguments are positional, so their order must match the snapshot constructor: id, hardware,
    /// slot, inputs, outputs, name, status variable.
    /// </summary>
    public DeviceModuleModelSnapshot CreateDeviceModuleModelSnapshot() => new(
        UniqueId,
        HardwareDev,
        SlotNumber,
        InputIdentificators,
        OutputIdentificators,
        Name,
        StatusVariableUId);
}
