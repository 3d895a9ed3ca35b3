/*
 * Combines the device descriptor, network device info and project modifier contracts with program
 * key file access and storing to a device through a ProgrammingPresenter.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IProjectSettingsFacade : Owen.ExternalInterfaces.IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier
    {
        string GetProgramKeyFileName();
        uint GetProgramKeyValueFromFile(string keyFileName);
        void StoreToDevice(ProgrammingPresenter programmingPresenter);
    }
}
