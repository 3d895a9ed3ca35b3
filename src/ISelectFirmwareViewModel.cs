/*
 * Exposes the device description that was selected.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    interface ISelectFirmwareViewModel
    {
        DeviceDescription SelectedDevice { get; }
    }
}
