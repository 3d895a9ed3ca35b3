/*
 * Shows or edits a variable descriptor in a dialog owned by a window, returning DialogResult; an
 * optional reference filter defaults to null.
 */
using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IVariableReferenceService
{
    DialogResult Show(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner,
        Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null);

    DialogResult Edit(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner,
        Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null);
}
