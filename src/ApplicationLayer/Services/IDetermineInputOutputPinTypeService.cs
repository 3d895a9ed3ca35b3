/*
 * Maps an InOutDescription to a VariableType, with a separate mapping for extension module pins.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Services;

public interface IDetermineInputOutputPinTypeService
{
    VariableType DetermineByInOutDescription(InOutDescription inOutDescription);

    VariableType DetermineByExtensionModuleInOutDescription(InOutDescription inOutDescription);
}
