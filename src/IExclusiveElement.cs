/*
 * Checks an element against a device description, returning the reason through error.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    interface IExclusiveElement
    {
        bool CheckCompatibility(DeviceDescription description, out string error);
    }
}
