/*
 * State of the context menu tool that builds the commands offered for an element from the tool,
 * the main form and a command factory, and handles the menu closing for that element.
 */
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Presenters;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IContextMenuToolState
    {
        IEnumerable<NCommand> GetContextCommands(INElement el, MyContextMenuTool tool, IFormView mainForm, IContextMenuCommandFactory contextMenuCommandFactory);
        void HandleCloseContextMenu(INElement el, MyContextMenuTool tool);
    }

}
