/*
 * Device interface kinds: None 0, Rs485 1, WhenDeviceAsSlave 2.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    public enum DeviceInterfaceDiscriminator
    {
        None,
        Rs485,
        WhenDeviceAsSlave
    }
}
