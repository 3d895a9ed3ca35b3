/*
 * Simulation mode control for a drawing document: enabling it asynchronously with a compiler and
 * value-shape service, resetting it with a compiler, and disabling it synchronously. Every call
 * takes the DrawingSimulationService and the drawing document.
 */
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface ISimulationComponent
{
    Task ResetSimulation(SchemeEditor.DrawingSimulationService simulationService,
        DrawingDocument drawingDocument,
        BaseCompiler compiler);

    Task EnableModeSimulatorAsync(SchemeEditor.DrawingSimulationService simulationService,
        DrawingDocument drawingDocument,
        BaseCompiler compiler,
        AddValueShapesService addValueShapesService);

    void DisableModeSimulator(SchemeEditor.DrawingSimulationService simulationService,
        DrawingDocument drawingDocument);
}
