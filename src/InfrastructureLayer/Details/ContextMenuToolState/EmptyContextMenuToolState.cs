/*
 * Provides a singleton context menu state that offers no commands, and clears the view's selection
 * when the menu closes.
 */
using System.Collections.Generic;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;

internal sealed class EmptyContextMenuToolState:IContextMenuToolState
{
    private EmptyContextMenuToolState()
    { }

    public IEnumerable<NCommand> GetContextCommands(INElement el,
      MyContextMenuTool tool, IFormView mainForm, 
      IContextMenuCommandFactory contextMenuCommandFactory)
    {
        // An empty sequence means no menu items are offered for any element.
        yield break;
    }

    public void HandleCloseContextMenu(INElement el, MyContextMenuTool tool)
    {
        tool.View.Selection.DeselectAll();
    }

    public static IContextMenuToolState Instance { get; } = 
      new EmptyContextMenuToolState();
}
