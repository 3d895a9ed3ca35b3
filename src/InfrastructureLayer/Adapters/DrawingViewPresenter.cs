/*
 * Adapts scheme-editor requests to injected services: simulation calls go to the simulation
 * component, copy, paste and clipboard work go to the copy-paste tool and clipboard tool, and
 * macro creation goes to the macro generator. Copy and paste build their document repositories on
 * each call, and the presenter passes itself to the copy-paste tool and the macro generator. Copy
 * goes through CanCopy first. Paste reads the clipboard and deserializes the stored document
 * before pasting. SetDataToClipboard packs a serialized repository with element, variable and
 * connection ids for the clipboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Properties;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.Presenters;
using Nevron.Filters;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Implements two interfaces with the same name, one from ProgramRelayFBD.Presenters and one
    /// from the application layer, so the one instance serves both.
    /// </summary>
    internal sealed class DrawingViewPresenter : IDrawingViewPresenter, ApplicationLayer.Interfaces.IDrawingViewPresenter
    {
        private readonly ISimulationComponent _simulationComponent;
        private readonly CopyPasteTool _copyPasteService;
        private readonly IGenerateMacroFromSelectionService _generateMacroService;
        private readonly IDeviceTargetRepository _deviceTargetRepository;
        private readonly IClipboardTool _clipboardTool;
        private readonly IShowProgressForm _showProgressForm;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        /// <summary>
        /// Only stores the dependencies, and no argument is checked for null.
        /// </summary>
        public DrawingViewPresenter(ISimulationComponent simulationComponent, CopyPasteTool copyPasteTool,
            IGenerateMacroFromSelectionService generateMacroService, IDeviceTargetRepository deviceTargetRepository,
            IClipboardTool clipboardTool, IShowProgressForm showProgressForm, IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _simulationComponent = simulationComponent;
            _copyPasteService = copyPasteTool;
            _generateMacroService = generateMacroService;
            _clipboardTool = clipboardTool;
            _showProgressForm = showProgressForm;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _deviceTargetRepository = deviceTargetRepository;
        }

        public Task StartSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument,
            BaseCompiler compiler, AddValueShapesService addValueShapesService)
        {
            return _simulationComponent.EnableModeSimulatorAsync(simulationService, drawingDocument, compiler, addValueShapesService);
        }

        public Task ResetSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler)
        {
            return _simulationComponent.ResetSimulation(simulationService, drawingDocument, compiler);
        }

        public void DisableSimulationMode(DrawingSimulationService simulationService, DrawingDocument drawingDocument)
        {
            _simulationComponent.DisableModeSimulator(simulationService, drawingDocument);
        }

        /// <summary>
        /// The returned task is awaited by callers, so a refused copy must still return a completed
        /// task.
        /// </summary>
        public Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm)
        {
            if (!CanCopy())
            {
                // Completes at once with false and never touches the copy-paste tool when copying
                // is not allowed.
                return Task.FromResult(false);
            }

            // The repository is built per call from a new device target repository and the
            // injected project settings repository, then handed to the copy tool with this
            // presenter.
            var documentRepository = new DrawingDocumentRepository(new DeviceTargetRepository(), _projectSettingsModelRepository);
            return _copyPasteService.CopyFromDocument(selection, document, viewForm, documentRepository, this);
        }

        /// <summary>
        /// The method is async void, so callers cannot await or observe completion. Only an
        /// InvalidOperationException is turned into an error message on the form.
        /// </summary>
        public async void PasteToDocument(NSelection selection, NDrawingDocument document, IFormView viewForm,
            ProgressViewModel progressViewModel, IEnumerable<HyperLinkCommand> hyperLinkCommands)
        {
            // One new settings repository is shared by the document and mapping repositories, so
            // both read the same settings during this paste.
            var projectSettingsModel = new ProjectSettingsModelRepository();
            var documentRepository = new DrawingDocumentRepository(_deviceTargetRepository, projectSettingsModel);
            var mappingParameterRepository = new MappingParameterRepository(projectSettingsModel);
            try
            {
                var data = _clipboardTool.GetDataFromClipboard();
                // The clipboard document has to be deserialized into the repository before
                // pasting, because the paste reads the source elements from it.
                documentRepository.Deserialize(data.Document);
                await _copyPasteService.PasteToDocument(data, selection, document, viewForm, progressViewModel, this, documentRepository,
                    mappingParameterRepository, hyperLinkCommands);
            }
            catch (InvalidOperationException ioe)
            {
                viewForm.Presenter.ShowMessage(ioe.Message, MessageBoxButtons.OK, OwenSystemImages.Error);
            }
        }

        public async Task CreateMacroFromSelection(NSelection selection, NDrawingDocument document, IFormView mainForm,
            ProgressViewModel progressViewModel, ISchemeView schemeView)
        {
            // An empty selection returns without any message and without calling BeginInit or
            // EndInit.
            if (selection.NodesCount == 0)
            {
                return;
            }

            var macroFolder = mainForm.LibraryPresenter.GetMacroGroup();
            var macroName = mainForm.LibraryPresenter.GetUniqueMacroName();

            try
            {
                // BeginInit is paired with EndInit in the finally block, so the view is re-enabled
                // even when generation throws.
                schemeView.BeginInit();
                await _generateMacroService.GenerateMacroFromSelection(selection.Nodes.Cast<INNode>(), 
                    macroName, macroFolder.Document, progressViewModel, this, "FunctionBlock", 
                    "ProgramRelayFBD.", schemeView).WithAggregatedExceptions();
            }
            catch (AggregateException e)
            {
                // Flatten unwraps nested aggregates, so the innermost cause's message is shown
                // rather than the generic aggregate text.
                var message = e.Flatten().GetBaseException().Message;
                mainForm.Presenter.ShowMessage(message, MessageBoxButtons.OKCancel, OwenSystemImages.Error);
            }
            catch (Exception e)
            {
                mainForm.Presenter.ShowMessage(e.Message, MessageBoxButtons.OKCancel, OwenSystemImages.Error);
            }
            finally
            {
                // Runs on success and failure alike, leaving no nodes selected after the attempt.
                selection.DeselectAll();
                schemeView.EndInit();
            }
        }

        /// <summary>
        /// Removes the connectors attached to elements that are about to be deleted. A null
        /// document throws, and an empty list does nothing.
        /// </summary>
        public void BeforeRemovingElements(IList nodes, NDrawingDocument document)
        {
            if (document == null)
            {
                throw new ArgumentException(Resources.DocumentReferenceNotFound);
            }
            if (nodes.Count <= 0)
            {
                return;
            }

            var drawingDocument = document as DrawingDocument;
            // Keeps only the nodes that pass Element.FilterOfElement, so connectors come off real
            // elements only.
            var nodeList = new NNodeList(nodes).Filter(Element.FilterOfElement);
            drawingDocument.DeleteConnectors(nodeList);
        }

        public bool CanCopy()
        {
            return _copyPasteService.CanCopy();
        }

        public bool CanPaste()
        {
            return _copyPasteService.CanPaste();
        }

        /// <summary>
        /// true calls Enable and false calls Disable on the shared copy-paste tool.
        /// </summary>
        public void ChangeCopyPasteToolEnabled(bool enabled)
        {
            if (enabled)
            {
                _copyPasteService.Enable();
            }
            else
            {
                _copyPasteService.Disable();
            }
        }

        public Task ShowProgressForm(ProgressViewModel progressViewModel, string title, Func<Task> func)
        {
            return _showProgressForm.Show(progressViewModel, title, func);
        }

        public void AlignToGrid(NNodeList nodes, ISchemeView schemeView)
        {
            schemeView.AlignToGrid(nodes);
        }

        /// <summary>
        /// The repository must be a DrawingDocumentRepository, because the cast at 179 fails for
        /// any other implementation.
        /// </summary>
        public void SetDataToClipboard(IDrawingDocumentRepository drawingDocumentRepository, IEnumerable<Guid> elementsGuid, IEnumerable<Guid> variablesGuids, Guid sourceDocumentUniqueId, IEnumerable<Guid> fromConnectedElementsGuids, IEnumerable<Guid> toConnectedElementsGuids)
        {
            // Stores the serialized repository with the application version and source document
            // id, so a paste can read both back along with the element guids.
            var drawingData = new DrawingDataObject(((DrawingDocumentRepository)drawingDocumentRepository).Serialize(),
                elementsGuid, variablesGuids, NativeMethods.ApplicationVersion.ToString(), sourceDocumentUniqueId, fromConnectedElementsGuids,
                toConnectedElementsGuids);
            _clipboardTool.SetDataToClipboard(drawingData);
        }
    }
}
