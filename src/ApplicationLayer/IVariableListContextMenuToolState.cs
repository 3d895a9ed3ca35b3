/*
 * Supplies the context-menu commands for a variable, given the variable-selection service.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.ApplicationLayer;

public interface IVariableListContextMenuToolState {
    IEnumerable<NCommand> GetContextCommands(BaseVariableInfo info, ISelectVariableService service);
}
