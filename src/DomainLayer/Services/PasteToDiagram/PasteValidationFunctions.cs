/*
 * Predicates used by the paste validators: each returns true when a variable may be pasted and
 * false when it must be rejected. Most look only at the variable's runtime type, its type field or
 * its retain flag. The last two also consult the target's RS-485 devices or its list of service
 * variable names.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
	internal static class PasteValidationFunctions
	{
		internal static bool DissalowNewEmpty(BaseVariableInfo variable)
		{
			return !(variable is EmptyVariableInfo);
		}

		internal static bool DisallowFloat(BaseVariableInfo variable)
		{
			return variable.TypeVariable != VariableType.Float32;
		}

		internal static bool DisallowRetain(BaseVariableInfo variable)
		{
			// Network variables pass even when marked retain, so only retain variables of other
			// kinds are rejected.
			return !variable.IsRetain || variable is NetworkVariableInfo;
		}

		internal static bool DisallowNetworkVariables(BaseVariableInfo variable)
		{
			return !(variable is NetworkVariableInfo);
		}

		internal static bool DisallowRemoteNetworkVariables(BaseVariableInfo variable)
		{
			return !(variable is RemoteNetworkVariableInfo);
		}

		internal static bool DisallowServiceVariables(BaseVariableInfo variable)
		{
			return !(variable is ServiceVariableInfo);
		}

		internal static bool DisallowNetworkVariablesOnDifferentSlot(BaseVariableInfo variable, INetworkDevicesInfo networkDevicesInfo)
		{
			if (!(variable is NetworkVariableInfo networkVariable))
				return true;

			var currentModelSlot = networkVariable.VariableModel.DeviceModelInfo.GetSlotNumber();
			// A device whose mode is None does not count, even when its slot matches.
			return networkDevicesInfo
				.GetDeviceOptions<IRs485DeviceInfo>()
				.Where(d => d.Mode != Rs485Mode.None)
				.Any(d => d.GetSlotNumber() == currentModelSlot);
		}

		internal static bool DisallowServiceVariablesIfNotSupportedInNewDocument(BaseVariableInfo variable, DeviceDescription description)
		{
			if (variable is ServiceVariableInfo)
				return description.ServiceVariables?.Any(varName => varName == variable.NameVariable) == true;

			return true;
		}
	}
}
