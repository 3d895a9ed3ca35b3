namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;

/// <summary>
/// Gives the number of the instance a device's containers are: 0 for the main device, the slot number for an extension
/// module (its modificator less one), as the instances of the module containers are generated.
/// </summary>
public sealed class DefineContainerInstanceNumberService
{
    public int DefineByDeviceInstance(IDeviceInstance deviceInstance)
    {
        if (deviceInstance == null)
        {
            throw new ArgumentNullException(nameof(deviceInstance));
        }

        return deviceInstance.ContainerModificator == 0 ? 0 : (int)deviceInstance.ContainerModificator - 1;
    }
}
