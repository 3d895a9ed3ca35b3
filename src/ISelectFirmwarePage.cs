/*
 * Firmware page: the selected description, the selected device and the version text.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    interface ISelectFirmwarePage
    {
        DeviceDescription GetSelectedDeviceDescription();
        IDevice GetSelectedDevice();
        string GetVersion();
    }
}
