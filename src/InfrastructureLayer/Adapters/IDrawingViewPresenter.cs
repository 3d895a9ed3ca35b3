/*
 * Extends the application-layer drawing view presenter with scheme editor operations on a
 * DrawingDocument. These cover starting, resetting and leaving simulation, copying and pasting a
 * selection, and making a macro from a selection. The document, selection and views are passed in
 * as arguments to each operation. CanCopy and CanPaste report whether those actions are available,
 * and ChangeCopyPasteToolEnabled switches the tool.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Presenters;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IDrawingViewPresenter : ApplicationLayer.Interfaces.IDrawingViewPresenter
    {
        /// <summary>
        /// Only starting takes an AddValueShapesService; reset and disable receive the simulation
        /// service and document without it.
        /// </summary>
        Task StartSimulation(DrawingSimulationService simulationService, 
            DrawingDocument drawingDocument, BaseCompiler compiler, AddValueShapesService addValueShapesService);

        Task ResetSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler);
        void DisableSimulationMode(DrawingSimulationService simulationService, DrawingDocument drawingDocument);
        void BeforeRemovingElements(System.Collections.IList nodes, NDrawingDocument document);
        bool CanCopy();
        bool CanPaste();
        void ChangeCopyPasteToolEnabled(bool enabled);
        Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm);

        void PasteToDocument(NSelection selection, NDrawingDocument document,
            IFormView viewForm, ProgressViewModel progressViewModel, IEnumerable<HyperLinkCommand> hyperLinkCommands);
        Task CreateMacroFromSelection(NSelection selection, NDrawingDocument document, 
            IFormView mainForm, ProgressViewModel progressViewModel, ISchemeView schemeView);
    }
}
