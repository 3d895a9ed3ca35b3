/*
 * Extracts the non-virtual variables of a variable descriptor container as BaseVariableInfo items.
 */
using System.Collections.Generic;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IExtractFromElementService
{
    IEnumerable<BaseVariableInfo> GetNonVirtualVariables(IVariableDescriptorContainer variableDescriptorContainer);
}
