/*
 * Both methods return the description's own PinType unchanged, so base-device and extension-module
 * pins get their type the same way.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
	public class DetermineInputOutputPinTypeService : IDetermineInputOutputPinTypeService
	{
		public VariableType DetermineByInOutDescription(InOutDescription inOutDescription)
		{
			return inOutDescription.PinType;
		}

		public VariableType DetermineByExtensionModuleInOutDescription(InOutDescription inOutDescription)
		{
			return inOutDescription.PinType;
		}
	}
}
