/*
 * Turns a set of selected diagram nodes into a reusable macro. The selection is narrowed to block
 * types allowed in macros, and a staged command builder fills an empty macro with variables,
 * nodes, links, inputs and outputs. The macro is then saved through the serializer, added to a
 * library group and pasted back into the drawing near the original selection. All of this runs
 * inside a progress form, and the drawing's placement work runs while compilation is paused. Views
 * are refreshed and the program is flagged for update even when any step throws.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IDeviceDescriptorManager = ProgramRelayFBD.DomainLayer.SchemeModels.Elements.IInitializeElementService;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class GenerateMacroFromSelectionService : IGenerateMacroFromSelectionService
    {
        private readonly IDocumentSerializer _serializer;
        private readonly NDrawingDocument _document;
        private readonly DeviceDescription _macroDescription;
        private readonly IDeviceDescriptorManager _deserializedElementService;
        private readonly GetAllowedTypeNamesForMacroCreatingService _getMacroElementAvailableTypes;
        private readonly GetInsertableNodesService _getInsertableNodes;

        public GenerateMacroFromSelectionService(
            NDrawingDocument document,
            IDocumentSerializer serializer,
            DeviceDescription macroDescription, IDeviceDescriptorManager deserializedElementService,
            GetAllowedTypeNamesForMacroCreatingService getMacroElementAvailableTypes)
        {
            _serializer = serializer;
            _document = document;
            _macroDescription = macroDescription;
            _deserializedElementService = deserializedElementService;
            _getMacroElementAvailableTypes = getMacroElementAvailableTypes;
            // The insertable-node helper is created here rather than passed in, so every instance
            // has its own.
            _getInsertableNodes = new GetInsertableNodesService();
        }

        public async Task GenerateMacroFromSelection(
            IEnumerable<INNode> selectionNodes,
            string name, NLibraryDocument libraryGroup,
            ProgressViewModel model, 
            ApplicationLayer.Interfaces.IDrawingViewPresenter drawingViewPresenter,
            string groupName, string typeNamespace,
             ISchemeView  schemeView)
        {
            // The injected document must be a DrawingDocument; any other NDrawingDocument causes
            // an InvalidCastException before any work starts.
            var document = (DrawingDocument)_document;
            // The allowed types are materialized once because they are used twice: to filter the
            // selection and to seed the macro's per-type dictionaries in CreateMacro.
            var blockTypes = _getMacroElementAvailableTypes
                .GetByDocument(document, groupName, typeNamespace)
                .ToList();

            var nodes = _getInsertableNodes.GetByTypes(blockTypes, selectionNodes, document);
            
            try
            {
                await drawingViewPresenter.ShowProgressForm(model, Resources.CopyToClipboard, async () =>
                {
                    ((WarningElementService)document.GetServiceOfType(typeof(WarningElementService))).CommitElements();
                    var macro = CreateMacro(blockTypes, name);

                    // The stages run in the listed order against the same builder. The final stage
                    // yields commands that are not applied here; they are executed on the document
                    // only after the macro element has been pasted.
                    var commands = await new MacroFromNodesCommandsBuilder(nodes, macro, 
                                _deserializedElementService, model)
                            .AsAsync()
                            .RunAsync(item => item.AddVariables())
                            .RunAsync(item => item.PasteNodes())
                            .RunAsync(item => item.RestoreElementLinks())
                            .RunAsync(item => item.CreateInputsOutputs())
                            .RunAsync(item => item.GetResultAsync())
                            .WithAggregatedExceptions();

                    // The macro is fitted to its content with zero margin before saving, so the
                    // saved size matches what was pasted into it.
                    macro.SizeToContent(new NSizeF(20, 100), new NMargins(0));

                    macro.ResizeDocument(true);

                    // Each later phase resets progress to a single step and reports it once the
                    // phase finishes.
                    model.Reset(Resources.SavingMacro, 1);

                    await _serializer.SaveMacroAsync(macro);

                    model.Report();

                    // Library insertion, pasting and the deferred commands run while compilation
                    // is paused, inside a history transaction named "MacroFromSelection".
                    await document.PauseCompilingServiceAsync(async () =>
                    {
                        ((HistoryManager)document.GetServiceOfType(typeof(HistoryManager)))
                            .StartTransaction(new GroupAction("MacroFromSelection",
                                document));

                        model.Reset(Resources.PastingMacro, 1);

                        // The library receives a clone, so the library entry and the element
                        // placed on the drawing are separate objects.
                        var elementMacro = ElementMacro.Create(macro);
                        elementMacro.Initialize(null);

                        DrawingDocument.AddElementToLibrary(libraryGroup, (ElementMacro)elementMacro.Clone(),
                            elementMacro.Title, document);

                        // Placement uses the bounds of the filtered nodes, not of the whole
                        // selection.
                        PasteElementMacroToDocument(document, elementMacro, nodes.GetBounds(), 
                            drawingViewPresenter, schemeView);

                        model.Report();

                        // Each deferred command receives the pasted element, which is why they run
                        // only after PasteElementMacroToDocument.
                        foreach (var command in commands)
                        {
                            command.Excecute(document, elementMacro, model);
                        }

                        var scrollCommand = new ScrollToElementCommand(elementMacro);
                        scrollCommand.Execute();
                    });
                });
            }
            finally
            {
                // These calls run in finally, so the views are redrawn and a program rebuild is
                // requested even when saving or pasting fails.
                document.SmartRefreshAllViews();
                document.SetNeedUpdateProgram();
            }
        }

        private static void PasteElementMacroToDocument(DrawingDocument document,
            ElementMacro elementMacro, NRectangleF bounds, 
            ApplicationLayer.Interfaces.IDrawingViewPresenter drawingViewPresenter, ISchemeView schemeView)
        {
            // The element is centred on the selection bounds but clamped so its top-left never
            // goes above or to the left of the allowed area's origin. For example, a bounds centre
            // X of 200 and a width of 40 give 180; if deniedRect.X is 190, the element is placed
            // at 190.
            NRectangleF deniedRect = elementMacro.GetRectMove(document);

            elementMacro.Location = new NPointF(Math.Max(bounds.Center.X - elementMacro.Width / 2, deniedRect.X),
                Math.Max(bounds.Center.Y - elementMacro.Height / 2, deniedRect.Y));

            if (!document.Bounds.Contains(elementMacro.Bounds))
            {
                // Width grows by the overflow plus 10 and triggers ResizeDocument, while height
                // grows by the exact overflow only. For example, an element right edge of 510
                // against a document right edge of 500 widens the document by 20.
                float widthDelta = elementMacro.Bounds.Right - document.Bounds.Right;

                if (widthDelta > 0)
                {
                    document.Width += widthDelta + 10;

                    document.ResizeDocument(true);
                }

                float heightDelta = elementMacro.Bounds.Bottom - document.Bounds.Bottom;

                if (heightDelta > 0)
                {
                    document.Height += heightDelta;
                }
            }

            // The element is added to the active layer first and only then snapped to the grid.
            document.ActiveLayer.AddChild(elementMacro);

            drawingViewPresenter.AlignToGrid(new NNodeList(new[] { elementMacro }), schemeView);
        }

        /// <summary>
        /// Builds an empty macro from the macro description, names it and moves its bounds to the
        /// origin while keeping its size. It then adds an empty int-keyed sorted dictionary for
        /// each allowed block type that has none, leaving existing entries untouched.
        /// </summary>
        private Macro CreateMacro(IEnumerable<string> blockTypes, string name)
        {
            var macro = MacroFactory.Instance.CreateEmptyMacro(_macroDescription);
            macro.MetaData.Name = name;
            macro.Bounds = new NRectangleF(0.0f, 0.0f, (float)macro.Width, (float)macro.Height);

            foreach (string blockType in blockTypes)
            {
                if (!macro.ListTypesWithIdentificator.ContainsKey(blockType))
                    macro.ListTypesWithIdentificator[blockType] = (IDictionary<int, Element>)new SortedDictionary<int, Element>();
            }

            return macro;
        }
    }
}
