/*
 * Store model for a device interface in which the device works as a slave, holding the main
 * device's model and reporting discriminator 2.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class InterfaceWhenDeviceAsSlaveStoreModel : BaseInterfaceStoreModel
{
    public MainDeviceStoreModel MainDeviceModel { get; init; }

    public override int Discriminator => 2;
}
