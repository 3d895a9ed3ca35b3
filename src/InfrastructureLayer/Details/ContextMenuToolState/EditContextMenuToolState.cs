/*
 * Supplies the context menu commands for edit mode as a singleton state. The commands are yielded
 * lazily in a fixed order: make a macro from the selection, then the clicked element's own
 * commands, then copy when it is allowed, then paste, then properties. Closing the menu leaves the
 * selection as it is.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;

internal sealed class EditContextMenuToolState : IContextMenuToolState
{
    private EditContextMenuToolState()
    { }

    /// <summary>
    /// The macro command is always offered, even when no nodes are selected. The container's own
    /// commands are added only when the clicked element provides them.
    /// </summary>
    public IEnumerable<NCommand> GetContextCommands([CanBeNull] INElement anchorElement,
        MyContextMenuTool tool, IFormView mainForm, 
        IContextMenuCommandFactory contextMenuCommandFactory)
    {
        NDrawingView view = (NDrawingView)tool.View;
        var elements = view.Selection.Nodes.Cast<INNode>().ToList();
        yield return contextMenuCommandFactory.
          CreateMacroFromSelectionCommand(elements, view, mainForm);

        if (anchorElement is IContextMenuContainer container)
        {
            foreach (NCommand command in
              container.GetContextMenuCommands(view, contextMenuCommandFactory))
                yield return command;
        }

        bool canCopy = view.CanCopy(elements.ToNNodeList());
        // Turning on the main menu's copy item is a side effect that happens only when this
        // sequence is enumerated up to this point.
        if (canCopy)
        {
            if (!Program.MainForm.menuCopy.GetEnabled())
                Program.MainForm.menuCopy.SetEnabled(true);
            yield return contextMenuCommandFactory.CreateCopyCommand();
        }

        NCommand pasteCommand = contextMenuCommandFactory.CreatePasteCommand();
        // When copy is absent, paste directly follows the element's commands, so it starts a new
        // group to keep a separator before it.
        pasteCommand.Properties.BeginGroup = (!canCopy);
        yield return pasteCommand;

        yield return contextMenuCommandFactory.CreatePropertiesCommand();
    }

    public void HandleCloseContextMenu(INElement el, MyContextMenuTool tool)
    { }
 
    public static IContextMenuToolState Instance { get; } = 
      new EditContextMenuToolState();
}
