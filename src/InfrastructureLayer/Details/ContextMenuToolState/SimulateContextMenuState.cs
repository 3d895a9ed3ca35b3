/*
 * Supplies the context menu for simulation mode. It offers the same command as online debugging
 * for scrolling to other uses of the first variable in the document. It also always offers an
 * add-to-watch command whenever the clicked element has variables. The watch command finds the
 * simulation service only when it is clicked, adds all of the element's variables and makes sure
 * the watch panel is shown. Closing the menu clears the selection.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;

internal sealed class SimulateContextMenuState : IContextMenuToolState
{
    private SimulateContextMenuState()
    { }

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

        var referencesInDocument = variableDescriptors.First()
            .GetReferences().OfType<VariableReferenceFromDocument>().Where(wr => wr.Element != el).ToList();
        if (referencesInDocument.Any())
            yield return contextMenuCommandFactory.CreateScrollToVariableReferencesCommand(view.Document, referencesInDocument);

        var addToWatchListCommand = contextMenuCommandFactory.CreateAddToWatchCommand();

        // This handler runs later, on click. It captures the view and the whole descriptor list,
        // not just the first descriptor used for references. A view without a simulation service
        // throws here.
        addToWatchListCommand.Click += (a, b) =>
        {
            DrawingSimulationService drawingSimulationService = (DrawingSimulationService)view.GetServiceOfType(typeof(DrawingSimulationService)) ??
              throw new System.InvalidOperationException();

            try
            {
                drawingSimulationService.AddVariablesToWatchList(variableDescriptors);
                if (!mainForm.Presenter.WatchPanelVisible)
                    mainForm.Presenter.WatchPanelVisible = true;
            }
            catch (System.InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, view, null);
            }
        };

        yield return addToWatchListCommand;
    }

    public void HandleCloseContextMenu(INElement el, MyContextMenuTool tool)
    {
        DrawingView view = (tool.View as DrawingView);
        if (view == null)
            return;
        view.Selection.DeselectAll();
    }

    public static IContextMenuToolState Instance { get; } = 
      new SimulateContextMenuState();
}
