/*
 * Returns the non-virtual variable descriptors of a container, or nothing for a null container.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using Owen.ProgrammableRelay;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Macroes;

internal sealed class ExtractFromElementService: IExtractFromElementService
{
	public IEnumerable<BaseVariableInfo> GetNonVirtualVariables(IVariableDescriptorContainer variableDescriptorContainer)
	{
		if (variableDescriptorContainer is null)
		{
			return Enumerable.Empty<BaseVariableInfo>();
		}
		
		// Deferred, so the filtering runs when the caller enumerates. Cast requires every
		// descriptor to be a BaseVariableInfo.
		return variableDescriptorContainer.GetVariableDescriptors().Cast<BaseVariableInfo>().Where(item => !item.IsVirtual);
	}
}
