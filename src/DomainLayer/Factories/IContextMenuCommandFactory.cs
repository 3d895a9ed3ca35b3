/*
 * Creates the Nevron commands for diagram context menus. These cover ST function editing and
 * usages, macro editing, updating, replacing and creation from a selection, delete, copy, paste,
 * add to watch, properties, and usage panel refresh and navigation.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IContextMenuCommandFactory
{
    /// <summary>
    /// The id arrives as a Func, so the command reads it each time it calls the Func rather than
    /// fixing it at creation.
    /// </summary>
    NCommand CreateEditStFunctionCommand(Func<Guid> getFunctionUId);
    NCommand CreateDeleteCommand();
    NCommand CreateEditMacroCommand(Func<IEnumerable<ElementMacro>> getMacroes);
    NCommand CreateUpdateMacroCommand(ElementMacro elementMacro, Guid macroId, string commandName = null);
    NCommand CreateReplaceMacroCommand(ElementMacro elementMacro,
        DrawingDocument drawingDocument, IWin32Window owner);
    NCommand CreateScrollToVariableReferencesCommand(NDrawingDocument drawingDocument,
        IEnumerable<VariableReferenceFromDocument> references);
    NCommand CreateShowStFunctionUsagesCommand(Func<Guid> getFunctionId);
    NCommand CreateMacroFromSelectionCommand(IEnumerable<INNode> nodes,
        NDrawingView view, IFormView form);
    NCommand CreateCopyCommand();
    NCommand CreatePasteCommand();
    NCommand CreateAddToWatchCommand();
    NCommand CreatePropertiesCommand();
    NCommand CreateRefreshUsagesPanelCommand(IUsagesPanelPresenter usagePanelPresenter);
    NCommand CreateGoToUsageCommand(Action<NLightUIItem> executeCommandAction,
        NLightUIItem node);
}
