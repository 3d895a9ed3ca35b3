/*
 * Creates a macro for a device description, either empty or by the default path.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IMacroFactory
{
    Macro CreateEmptyMacro(DeviceDescription description);
    Macro CreateMacro(DeviceDescription description);
}
