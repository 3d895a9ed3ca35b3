/*
 * Supplies the context menu for online debugging. When the clicked element has variables, it
 * offers a single command that scrolls to the other places in the document that use its first
 * variable. It offers nothing if the view is not a DrawingView or there are no other references.
 * Closing the menu clears the selection.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;

internal sealed class OnlineDebugContextMenuState : IContextMenuToolState
{
    public IEnumerable<NCommand> GetContextCommands(INElement el,
    MyContextMenuTool tool, IFormView mainForm,
    IContextMenuCommandFactory contextMenuCommandFactory)
    {
        DrawingView view = (tool.View as DrawingView);
        if (view == null)
            yield break;

        if (!(el is IVariableDescriptorContainer container))
            yield break;

        var variableDescriptors = container.GetVariableDescriptors().OfType<BaseVariableInfo>().ToList();
        if (variableDescriptors.Count == 0)
            yield break;

        // References from the clicked element itself are excluded, so the command appears only
        // when the variable is used somewhere else.
        var referencesInDocument = variableDescriptors.First()
            .GetReferences().OfType<VariableReferenceFromDocument>().Where(wr => wr.Element != el).ToList();
        if (referencesInDocument.Any())
            yield return contextMenuCommandFactory.CreateScrollToVariableReferencesCommand(view.Document, referencesInDocument);
    }

    public void HandleCloseContextMenu(INElement el, MyContextMenuTool tool)
    {
        DrawingView view = (tool.View as DrawingView);
        if (view == null)
            return;
        view.Selection.DeselectAll();
    }

    public static IContextMenuToolState Instance { get; } =
new OnlineDebugContextMenuState();
}
