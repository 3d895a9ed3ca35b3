/*
 * Switches a drawing into and out of simulation and rebuilds the simulated program. Enabling and
 * resetting follow the same sequence: put the compiler in simulator mode with the first-run flag
 * raised, wire compiler events to the simulation service, build the program from the drawing,
 * initialize the I/O of elements that take part, swap mouse handling so only simulated elements
 * respond, lower the flag, install a step command, then announce the new mode and the initial
 * variable values. Disabling removes value shapes, restores editing mouse actions and announces
 * that simulation is off.
 */
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Filters;

using Owen.Compiling;
using Owen.General;
using ProgramRelayFbd.Messages.Events.Simulator;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;
using Simulator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class SimulationComponent : ISimulationComponent
    {
        private readonly IRegisterMouseActionService _registerMouseActionService;
        /// <summary>
        /// Holds the cancellation source of the latest reset; it is swapped atomically so that the
        /// previous one can be cancelled.
        /// </summary>
        private CancellationTokenSource? _simulatorCancellation;

        private readonly IEventAggregator _eventAggregator;
        private readonly ISimulationVariableRepository _variableInfoRepository;
        private readonly RemoveValueShapesService _removeValueShapesService;
        private readonly BuildSimulationProgramService _buildSimulationProgram;

        private readonly IElementMouseActionService _elementMouseActionService;

        public SimulationComponent(
            IRegisterMouseActionService registerMouseActionService,
            IEventAggregator eventAggregator,
            ISimulationVariableRepository variableInfoRepository,
            IElementMouseActionService elementMouseActionService)
        {
            _registerMouseActionService = registerMouseActionService;
            _eventAggregator = eventAggregator;
            _variableInfoRepository = variableInfoRepository;
            _elementMouseActionService = elementMouseActionService;

            _removeValueShapesService = new RemoveValueShapesService();
            _buildSimulationProgram = new BuildSimulationProgramService(variableInfoRepository, new ExtractFromElementService());
        }

        /// <summary>
        /// Enters simulation and announces Independent mode. The clock is enabled only when the
        /// drawing uses a clock, text shapes are sent behind other shapes, and value shapes are
        /// added before the program is built.
        /// </summary>
        public async Task EnableModeSimulatorAsync(
            DrawingSimulationService simulationService, 
            DrawingDocument drawingDocument, 
            DomainLayer.Compilers.BaseCompiler compiler, 
            AddValueShapesService addValueShapesService)
        {
            simulationService.Start();
            simulationService.EnabledClock = ShouldEnableClockSimulation(drawingDocument);
            drawingDocument.SetBackgroundColor(NativeMethods.backgroundSimulator);

            var document = drawingDocument.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(NTextShape)));
            var commandReorder = new NBatchReorder(drawingDocument, document);
            if (commandReorder.CanSendBackward(false))
                commandReorder.SendToBack(false);

            compiler.EnableSimulatorMode();
            Methods.SetFirstRun(true);

            var simulateElements = new List<Element>();
            using var cancellationSource = new CancellationTokenSource();
            using var stream = new MemoryStream();

            addValueShapesService.AddToDocument(drawingDocument, simulationService);

            // Events are attached before Build, so the handlers hold the same list that Build
            // fills; the list is shared by reference.
            AttachElementCollectionToCompilerEvents(simulateElements, simulationService, compiler);
            var token = cancellationSource.Token;
            // Build reports the element with the smallest cycle time; when it reports null, only
            // the element reference is cleared and the previous MaxTimeCycle is kept.
            var programItem = await _buildSimulationProgram.Build(
                stream,
                drawingDocument,
                simulateElements,
                arbiterWithMinCycleTime =>
                {
                    simulationService.ElementWithMinCycleTime = arbiterWithMinCycleTime;
                    if (arbiterWithMinCycleTime != null)
                        simulationService.MaxTimeCycle = arbiterWithMinCycleTime.GetSimulatorMinCycleTime();
                },
                simulationService,
                compiler,
                token);

            // Only elements implementing ISimulationIO get their I/O initialized, and this runs
            // after Build so that the list is already filled.
            foreach (var simulateElement in simulateElements.OfType<ISimulationIO>())
            {
                simulateElement.InitializeIO(compiler);
            }

            // Simulated elements respond to simulation clicks, while every other element in the
            // active layer gets an empty action so it ignores the mouse.
            _registerMouseActionService.RegisterByElements(simulateElements, SimulationModeMouseActionService.Instance, drawingDocument);
            _registerMouseActionService.RegisterByElements(drawingDocument.ActiveLayer.Nodes.OfType<Element>().Except(simulateElements), EmptyMouseActionService.Instance, drawingDocument);

            Methods.SetFirstRun(false);

            simulationService.SimulateStepCommand = CreateStepCommand(programItem, compiler);
            drawingDocument.RefreshAllViews();

            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.Independent));
            NotifyOnInitialValue();
        }

        /// <summary>
        /// Rebuilds the program from the current drawing, restarts at time zero and announces Step
        /// mode. Unlike enabling, it does not start the service or touch the clock, the background
        /// or the value shapes, and it resets each element's I/O after initializing it.
        /// </summary>
        public async Task ResetSimulation(
            DrawingSimulationService simulationService, 
            DrawingDocument drawingDocument, 
            DomainLayer.Compilers.BaseCompiler compiler)
        {
            simulationService.StopTimer();
            simulationService.ResetTime();
            simulationService.ResetWatchList();

            var timeSimulator = simulationService.CurrentTime;
            // Shows the reset time in the status panel through the resource format string, filled
            // with days, hours, minutes, seconds and milliseconds and formatted with the invariant
            // culture.
            Program.MainForm.PanelTimeSimulator.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, Properties.Resources.String202, timeSimulator.Days, timeSimulator.Hours, timeSimulator.Minutes, timeSimulator.Seconds, timeSimulator.Milliseconds);

            compiler.EnableSimulatorMode();
            Methods.SetFirstRun(true);

            var simulateElements = new List<Element>();

            AttachElementCollectionToCompilerEvents(simulateElements, simulationService, compiler);
            using var cancellationSource = new CancellationTokenSource();
            // Stores the new source and asks the source from any earlier reset to cancel; a null
            // result means there was no earlier reset.
            SetSimulatorCancellation(cancellationSource)?.TryCancel();

            using var stream = new MemoryStream();
            var token = cancellationSource.Token;
            var programItem = await _buildSimulationProgram.Build(
                stream,
                drawingDocument,
                simulateElements,
                arbiterWithMinCycleTime =>
                {
                    simulationService.ElementWithMinCycleTime = arbiterWithMinCycleTime;
                    if (arbiterWithMinCycleTime != null)
                        simulationService.MaxTimeCycle = arbiterWithMinCycleTime.GetSimulatorMinCycleTime();
                },
                simulationService,
                compiler,
                token);

            foreach (var simulateElement in simulateElements.OfType<ISimulationIO>())
            {
                simulateElement.InitializeIO(compiler);
                simulateElement.ResetIO(compiler);
            }

            _registerMouseActionService.RegisterByElements(simulateElements, SimulationModeMouseActionService.Instance, drawingDocument);
            _registerMouseActionService.RegisterByElements(drawingDocument.ActiveLayer.Nodes.OfType<Element>().Except(simulateElements), EmptyMouseActionService.Instance, drawingDocument);

            Methods.SetFirstRun(false);

            simulationService.SimulateStepCommand = CreateStepCommand(programItem, compiler);
            drawingDocument.RefreshAllViews();

            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.Step));
            NotifyOnInitialValue();
        }

        /// <summary>
        /// Leaves simulation. The value shapes are deleted first, so a failed delete throws before
        /// anything else changes. Then every element gets the editing mouse action back, the
        /// default background returns and the service stops.
        /// </summary>
        public void DisableModeSimulator(DrawingSimulationService simulationService, DrawingDocument drawingDocument)
        {
            _removeValueShapesService.RemoveAll(drawingDocument);
            _registerMouseActionService.RegisterByElements(
                drawingDocument.ActiveLayer.Nodes.OfType<Element>(),
                _elementMouseActionService,
                drawingDocument);
            drawingDocument.SetBackgroundColor(NativeMethods.backgroundDefault);
            simulationService.Stop();

            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.Off));
        }

        /// <summary>
        /// Sends one VariableValueChangedEvent holding every variable that has a value, keyed by
        /// its UniqueId; nothing is published when the repository returns none.
        /// </summary>
        private void NotifyOnInitialValue()
        {
            // BugFix: начальное значение переменной не выставлялось в интерфейсе, только при выполнении программы
            var values = _variableInfoRepository.GetAllWithValues()
                .Select(item => new VariableValue(item.value, item.info.UniqueId))
                .ToList();

            if (values.Count > 0)
                _eventAggregator.Publish(new VariableValueChangedEvent(values));
        }

        /// <summary>
        /// Each command gets its own RunCompilerStepService and keeps the program and compiler it
        /// was built with, so a later rebuild must install a new command.
        /// </summary>
        private Owen.ExternalInterfaces.AsyncActionCommand CreateStepCommand(
            ProgramItem programItem,
            DomainLayer.Compilers.BaseCompiler compiler)
        {
            var service = new RunCompilerStepService(_variableInfoRepository, _eventAggregator);
            return new Owen.ExternalInterfaces.AsyncActionCommand(async token =>
            {
                await service.Run(compiler, programItem, token);
            });
        }

        /// <summary>
        /// Clock simulation is needed when a used service variable has a getter whose type name
        /// contains ClockVariableGetter, or when the active layer holds any ElementClock node.
        /// </summary>
        private static bool ShouldEnableClockSimulation(DrawingDocument drawingDocument)
        {
            if (drawingDocument.GetVariableDescriptors().OfType<ServiceVariableInfo>().Where(item => item.VariableDescriptor.VariableGetter.Type.Contains("ClockVariableGetter")).Any(item => item.IsUsedInProject))
                return true;

            if (drawingDocument.ActiveLayer.Nodes.OfType<ElementClock>().Any())
                return true;

            return false;
        }

        private CancellationTokenSource? SetSimulatorCancellation(CancellationTokenSource cancellationSource)
        {
            // Interlocked.Exchange stores the new source and returns the old field value in a
            // single atomic step.
            return Interlocked.Exchange(ref _simulatorCancellation, cancellationSource);
        }

        /// <summary>
        /// Handlers are added on every call and read the list by reference, so they see elements
        /// added after they were attached.
        /// </summary>
        private static void AttachElementCollectionToCompilerEvents(
            ICollection<Element> simulateElements, 
            DrawingSimulationService simulationService,
            DomainLayer.Compilers.BaseCompiler compiler)
        {
            // When the compiler stops the simulator, each simulated element's I/O is deinitialized
            // and the step command is replaced with the empty command, so stepping does nothing
            // until a new command is installed.
            compiler.SimulatorStoped += delegate
            {
                foreach (ISimulationIO simulateElement in simulateElements.OfType<ISimulationIO>())
                {
                    simulateElement.DeinitializeIO();
                }

                simulationService.SimulateStepCommand = Owen.ExternalInterfaces.AsyncActionCommand.Empty;
            };

            // Before and after each step, the simulation service runs its queued commands against
            // the program being stepped.
            compiler.BeforeRunningStep += delegate (object _, ProgramItem programItem)
            {
                simulationService.ExecuteBeforeCompileCommands(programItem.Program);
            };

            compiler.AfterRunningStep += delegate (object _, ProgramItem programItem)
            {
                simulationService.ExecuteAfterCompileCommands(programItem.Program);
            };

            // Once analysis completes, the analysed program becomes the simulation service's
            // current program.
            compiler.CompletedAnalysis += delegate (object _, ProgramItem programItem)
            {
                simulationService.SetCurrentProgram(programItem.Program);
            };
        }
    }
}
