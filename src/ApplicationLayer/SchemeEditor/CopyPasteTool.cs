/*
 * Copies selected scheme content to the clipboard and pastes clipboard data into a drawing
 * document. Copying keeps selected elements other than boundary inputs and outputs, connectors
 * with neither end on such a boundary, and text shapes. It restyles and deselects them without
 * leaving the documents marked modified, and stores the document, filtered by element and variable
 * ids for a project. Every macro reached from the selected macro elements is stored next, and the
 * presenter is then given the ids for the clipboard. Pasting runs inside a progress form, lets the
 * document perform the paste, and shows exceptions and returned errors as popups.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Helper.Correctors;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using BoundaryHyperLinkCommand = ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects.HyperLinkCommand;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public sealed class CopyPasteTool
{
    private readonly VisualyUpdateElementsService _visualyUpdateElementsService;
    private readonly IClipboardTool _clipboardTool;
    private readonly IDrawingDocumentRepository _drawingDocumentRepository;

    /// <summary>
    /// Starts true and is switched by Enable and Disable. CanCopy, CanPaste and PasteToDocument
    /// read it; CopyFromDocument does not.
    /// </summary>
    private bool _enabled = true;
    public bool Enabled => _enabled;

    internal CopyPasteTool(VisualyUpdateElementsService visualyUpdateElementsService, IClipboardTool clipboardTool,
        IDrawingDocumentRepository drawingDocumentRepository)
    {
        _visualyUpdateElementsService = visualyUpdateElementsService;
        _clipboardTool = clipboardTool;
        _drawingDocumentRepository = drawingDocumentRepository;
    }

    public bool CanPaste()
    {
        try
        {
            if (!_enabled)
                return false;

            return true;
        }
        // ReSharper disable once UnusedVariable
        catch (Exception e)
        {
            return false;
        }
    }

    public bool CanCopy() =>
        _enabled;

    /// <summary>
    /// Uses the repository passed in for every store, while the macros are loaded through the
    /// repository given to the constructor. Any failure clears the clipboard and shows a popup, and
    /// an out-of-memory failure gets a dedicated clipboard-limit message.
    /// </summary>
    public async Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm,
        IDrawingDocumentRepository drawingDocumentRepository,
        IDrawingViewPresenter drawingViewPresenter)
    {
        try
        {
            var selectedElements = selection.Nodes
                .OfType<Element>()
                .Where(item => item is not BaseElementInput and not BaseElementOutput)
                .ToList();

            // Kept only when neither end is a boundary input or output. The query is lazy and runs
            // in the concatenation below.
            var connectors = selection.Nodes
                .OfType<Connector>()
                .Where(item => item.FromShape is not BaseElementInput and not BaseElementOutput
                               && item.ToShape is not BaseElementInput and not BaseElementOutput);

            var copingElements = selectedElements.Cast<NDiagramElement>().Concat(connectors)
                .Concat(selection.Nodes.OfType<NTextShape>()).ToList();

            // Runs before the document is stored, so the copied elements are stored with their own
            // style and unselected.
            DeselectElements(copingElements, document, viewForm);

            var copingElementsGuids = (from item in copingElements
                select item.UniqueId).ToList();

            // Descriptors shared by several containers are collapsed by Distinct, so each variable
            // id appears once.
            var variablesGuids = (from item in copingElements.OfType<IVariableDescriptorContainer>()
                .SelectMany(item => item.GetVariableDescriptors()).Distinct()
                select item.UniqueId).ToList();

            // One pair per link, so index i of the two lists below describes the same link. For
            // example, A linked to B and C gives from [A, A] and to [B, C].
            var connectedElements = copingElements.OfType<Element>().SelectMany(element
                => element.GetLinkedElements().Select(item => (element.UniqueId, item.UniqueId))).ToList();

            var fromConnectedElements = (from i in connectedElements
                select i.Item1).ToList();

            var toConnectedElements = (from i in connectedElements
                select i.Item2).ToList();

            // Both ends of every link are included, so linked elements are stored even when they
            // were not selected or were filtered out above.
            var copingElementSpecification = new CopingElementSpecification(copingElementsGuids
                .Concat(toConnectedElements).Concat(fromConnectedElements).Distinct());

            var copingVariableSpecification = new CopingVariableSpecification(variablesGuids);

            // A macro is stored whole, and a project document is stored filtered by the two
            // specifications. Any other document type fails the cast and ends in the general
            // handler.
            if (document is Macroes.Macro macro)
            {
                await drawingDocumentRepository.Store(macro);
            }
            else
            {
                drawingDocumentRepository.StoreProject((DrawingDocument)document,
                    copingElementSpecification, copingVariableSpecification);
            }

            // A selected recursive macro throws on the first iteration, after the document above
            // has already been stored.
            await foreach (var currentMacro in GetMacros(selection))
            {
                await drawingDocumentRepository.Store(currentMacro);
            }

            // Reached only after every store has succeeded.
            drawingViewPresenter.SetDataToClipboard(drawingDocumentRepository, copingElementsGuids,
                variablesGuids, document.UniqueId, fromConnectedElements, toConnectedElements);
        }
        catch (OutOfMemoryException)
        {
            // Clearing here keeps the clipboard from holding earlier data after a failed copy.
            _clipboardTool.Clear();
            viewForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
                    Resources.ExtendedClipboardLimit, null), false,
                OwenSystemImages.Error);
        }
        catch (Exception ex)
        {
            _clipboardTool.Clear();
            viewForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
                    ex.Message, null), false,
                OwenSystemImages.Error);
        }
    }

    /// <summary>
    /// Restores the normal look of the copied elements. When a document was unmodified before this,
    /// its modified flag is reset and its title refreshed afterwards.
    /// </summary>
    private static void DeselectElements(IEnumerable<NDiagramElement> selectedElements, NDrawingDocument document,
        IFormView viewForm)
    {
        // Both flags are read before the loop, so their earlier state can be put back after the
        // restyling below.
        var isModified = document.IsModified;
        var isProjectModified = viewForm.GetProjectDocument().IsModified;
        foreach (var element in selectedElements.OfType<Element>())
        {
            VariableLinePortCorrector.Instance.Correct(element);
            element.ChangeStyleSheet(element.GetStyleName());
            element.Deselect(false);
        }

        void MarkDocumentAsUnmodified(DrawingDocument doc)
        {
            doc.IsModified = false;
            viewForm.Presenter.UpdateTitleDocument(doc);
        }

        if (!isModified)
        {
            MarkDocumentAsUnmodified((DrawingDocument)document);

            var projDoc = viewForm.GetProjectDocument();
            // The project document is skipped when it is the same document, which was just reset,
            // or when it was already modified.
            if (!projDoc.UniqueId.Equals(document.UniqueId) && !isProjectModified)
            {
                MarkDocumentAsUnmodified(projDoc);
            }
        }
    }

    /// <summary>
    /// Returns at once when disabled. Throws for any document that is not a DrawingDocument, before
    /// a progress form is shown.
    /// </summary>
    public async Task PasteToDocument(DrawingDataObject pastedDataObject,
        NSelection selection,
        NDrawingDocument document, IFormView viewForm,
        ProgressViewModel model,
        IDrawingViewPresenter drawingViewPresenter,
        IDrawingDocumentRepository drawingDocumentRepository,
        IMappingParameterRepository mappingParameterRepository,
        IEnumerable<BoundaryHyperLinkCommand> hyperLinkCommands)
    {
        if (!_enabled)
            return;

        if (document is not DrawingDocument drawingDocument)
            throw new ArgumentException(Resources.DocumentDoesNotSupportPaste);

        // просто запустить долгую операцию нельзя, поскольку захват репозитория нужно сделать под
        // управлением Nevron. Поэтому он делается внутри метода Paste.
        await drawingViewPresenter.ShowProgressForm(model, Resources.PasteFromClipboard, async () =>
        {
            // The progress bar has a single step, which is reported complete at once; the paste
            // itself receives the model for its own reporting.
            model.Reset(Resources.ProcessingClipboardData, 1);
            model.Report(1);

            // Stays empty when Paste throws, so only the exception popup is shown; the element
            // update below runs in either case.
            var errors = Enumerable.Empty<string>();
            try
            {
                errors = await drawingDocument.Paste(pastedDataObject, model,
                    drawingDocumentRepository, viewForm.Device,
                    mappingParameterRepository);
            }
            catch (AggregateException ex)
            {
                // Flattens nested aggregates so the innermost exception's message is shown.
                viewForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
                        ex.Flatten().GetBaseException().Message, null), false,
                    OwenSystemImages.Error);
            }
            catch (SerializationException)
            {
                // Data that fails to deserialize is reported with a fixed message about the
                // clipboard data version.
                viewForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
                        Resources.WrongClipboardDataVersion, null), false,
                    OwenSystemImages.Error);
            }
            catch (Exception ex)
            {
                viewForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
                        ex.Message, null), false,
                    OwenSystemImages.Error);
            }

            // Runs whether the paste succeeded or failed.
            _visualyUpdateElementsService.UpdateElements(selection.Nodes.OfType<Element>());

            // Listed once so every error popup receives the same links and commands.
            var tempHyperLinkCommands = hyperLinkCommands.ToList();
            foreach (var error in errors)
            {
                // One popup per error, each also carrying the full error list.
                viewForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
                        error, errors,
                        tempHyperLinkCommands.Select(item => (item.Link, item.Command))), true,
                    OwenSystemImages.Exclamation);
            }
        });
    }

    public void Enable()
        => _enabled = true;

    public void Disable()
        => _enabled = false;

    /// <summary>
    /// Checks the selected macro elements for a recursive macro and throws before anything is
    /// loaded. Otherwise it yields every macro found by GetMacroElementIds.
    /// </summary>
    private async IAsyncEnumerable<Macro> GetMacros(NSelection selection)
    {
        var selectedMacroes = selection.Nodes.OfType<ElementMacro>().ToList();

        var recursiveMacroItem = selectedMacroes
            .FirstOrDefault(item => item.MacroDocument is RecursiveMacro);
        if (recursiveMacroItem != null)
        {
            throw new InvalidOperationException(string.Format(Resources.RecursiveMacroCopyRestricted,
                recursiveMacroItem));
        }

        // Select is lazy, so each load starts only when the loop reaches it, and the macros are
        // loaded one after another.
        var result = GetMacroElementIds(selectedMacroes).Select(_drawingDocumentRepository.LoadMacroByUniqueId);
        foreach (var currentTask in result)
        {
            var currentMacro = await currentTask;
            yield return currentMacro;
        }
    }

    /// <summary>
    /// Gathers the ids of the given elements' macro documents, then recurses into the macro
    /// elements on those documents' active layers. Empty input ends the recursion. If A contains B
    /// and B contains C, the result is A, B, C.
    /// </summary>
    private static IEnumerable<Guid> GetMacroElementIds(IEnumerable<ElementMacro> childElements)
    {
        // Materialized because the sequence is enumerated once by Any and again by the two queries
        // below.
        var result = childElements.ToList();
        if (!result.Any())
        {
            return [];
        }

        return result.Select(item => item.MacroDocument.UniqueId)
            .Concat(GetMacroElementIds(result.SelectMany(item => item.MacroDocument.GetActiveLayerNodes()
                .OfType<ElementMacro>()))).Distinct();
    }
}
