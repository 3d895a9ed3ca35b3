/*
 * Compiles a drawing into code and runs simulation steps. A ProgramLinker compiles a ProgramItem,
 * and a Generator writes the result to a stream. The linker's State decides how elements are
 * compiled; the Enable methods swap in an online-debugging or simulation state, and the Disable
 * methods restore the default state. Error marks and the simulator-stop notice are posted to the
 * SynchronizationContext captured at construction, because compilation can run on a background
 * task. The simulation service is resolved lazily from the service provider on first use.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Owen.Compiling;
using Owen.Compiling.OnlineDebugging;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Simulator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using static ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    public abstract class BaseCompiler : ICompiler, ISimulationModeCompiler
    {
        /// <summary>
        /// The lock is static, so the simulation loops of all compiler instances are serialized
        /// against each other.
        /// </summary>
        private static readonly object _lock = new ();
        /// <summary>
        /// This is the backing delegate for SimulatorStoped. DisableSimulatorMode clears it after
        /// each stop, so handlers must subscribe again for each simulation run.
        /// </summary>
        private EventHandler? simulatorStoped;
        protected readonly DeviceDescription _deviceDescription;
        protected readonly NDrawingDocument _document;

        protected readonly IFormView _mainForm;
        /// <summary>
        /// The context is captured on the constructing thread; the view constructor rejects a null
        /// context.
        /// </summary>
        protected readonly SynchronizationContext? _context = SynchronizationContext.Current;

        protected ProgramLinker _builder;

        protected readonly List<IConfigurationParameters> _configParameters;
        private readonly ICompilerState _defaultCompilerState;
        private readonly ICompilerState _simulateCompilerState;

        private IElementSelectionService _elementSelectionService = DefaultElementSelectionService.Instance;
        private readonly Lazy<DrawingSimulationService> _simulatorService;

        public IElementSelectionService ElementSelectionService 
        {
            get => _elementSelectionService;
            set
            {
                // The service can be replaced only while it is still the default instance. A
                // second assignment throws InvalidOperationException, and null throws
                // ArgumentNullException.
                if (_elementSelectionService != DefaultElementSelectionService.Instance)
                    throw new InvalidOperationException();
                _elementSelectionService = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public event Action<object, ProgramItem>? BeforeRunningStep;
        public event Action<object, ProgramItem>? AfterRunningStep;
        public event Action<object, ProgramItem>? CompletedAnalysis;

        internal event EventHandler SimulatorStoped
        {
            add
            {
                simulatorStoped += value;
            }

            remove
            {
                simulatorStoped -= value;
            }
        }

        /// <summary>
        /// The linker starts in the default state. If the provider has no DrawingSimulationService,
        /// the first access to the lazy value throws InvalidOperationException rather than the
        /// constructor.
        /// </summary>
        protected BaseCompiler(INServiceProvider serviceProvider)
        {
            _defaultCompilerState = new DefaultCompilerState();
            _builder = new(this, _defaultCompilerState);
            _simulatorService = new(() => (DrawingSimulationService?)serviceProvider.GetServiceOfType(typeof(DrawingSimulationService)) ?? throw new InvalidOperationException());
        }

        protected abstract void ResetListErrorElements();

        /// <summary>
        /// Chains to the provider constructor with the view itself as the service provider, then
        /// requires a captured context and a non-null device description.
        /// </summary>
        protected BaseCompiler(NDrawingView view,  DeviceDescription deviceDescription, IFormView mainForm)
            : this(view)
        {
            if (_context == null)
            {
                throw new ArgumentException(ObjectDoesNotCreateInUiThread);
            }
            _mainForm = mainForm;
            _deviceDescription = deviceDescription ?? throw new ArgumentException(String142);
            _document = view.Document;

            _configParameters = new List<IConfigurationParameters>();

            _simulateCompilerState = new SimulateCompilerState(_document, _mainForm);
        }

        internal IEnumerable<IConfigurationParameters> GetConfigurationParameters()
        {
            // Union adds the active-layer nodes that implement IConfigurationParameters to the
            // collected list and drops duplicates.
            return _configParameters.Union(_document.ActiveLayer.Nodes.OfType<IConfigurationParameters>());
        }

        internal Task<ProgramItem> RunAsync(Stream stream, bool isWritingProgram, Action<Element>? getElement = null, CancellationToken cancellationToken = default)
        {
            // Error marks from the previous run are cleared first, so only this run's errors are
            // shown.
            ResetListErrorElements();
            return CompilingAsync(stream, isWritingProgram, cancellationToken, getElement);
        }

        public abstract Task<ProgramItem> CompilingAsync(Stream stream, bool isWritingProgram, CancellationToken cancellationToken, Action<Element>? getElement);
        
        internal void Compiling(Generator generator, ProgramItem programItem, Stream stream, CancellationToken cancellationToken)
        {
            try
            {
                // The program is compiled first, then written through the generator. A
                // GeneratorException from either call becomes a CompilerException classed as an
                // internal error.
                _builder.CompileProgram(programItem, cancellationToken);
                _builder.StartBuildingGeneratorToStream(generator, stream);
            }
            catch (GeneratorException ex)
            {
                throw new CompilerException(ex.Message, ClassError.InternalError, ex);
            }
            // The memory-usage event is raised only after a successful build; its payload is
            // passed as a delegate that reads the generator's counters.
            DomainEvents.RaiseWithDeferredCreation(() =>
                new MemorySizeUsedChangedEvent(generator.UsedCountFB,
                                               generator.UsedCountVariable,
                                               generator.GetUsedRam(),
                                               (int)generator.ReservedFlash,
                                               generator.ReservedRetain,
                                               generator.UsedDepthStack));
        }

        internal void EnableOnlineDebugging(ICollectProgramCommand createDebugCommandBlock,
                                            DebugValueRepository debugValueRepository,
                                            IVisibleElementSpecification visibleElementSpecification)

        {
            // The debugging state gets OnUpdateView as the callback that applies its batches of
            // view updates.
            _builder.State = new OnlineDebuggingCompilerState(createDebugCommandBlock,
                                                              debugValueRepository,
                                                              new ActionCommand<List<Action>>(OnUpdateView),
                                                              visibleElementSpecification);
        }

        private void OnUpdateView(List<Action> actions)
        {
            try
            {
                // The actions run in order. The first exception stops the rest, and its text goes
                // to the main form instead of propagating.
                foreach (var action in actions)
                {
                    action.Invoke();
                }
            }
            catch (Exception ex)
            {
                _mainForm.SetErrorMessage(ex.ToString());
            }
        }

        internal void DisableOnlineDebugging()
        {
            _builder.State = _defaultCompilerState;
        }

        internal void EnableSimulatorMode()
        {
            _builder.State = _simulateCompilerState;
            // While simulation is on, each change of the simulator's current date-time re-sorts
            // its intermediate points.
            _simulatorService.Value.CurrentDateTimeChanged += SimulatorService_CurrentDateTimeChanged;
        }

        private void SimulatorService_CurrentDateTimeChanged(object? sender, EventArgs e)
        {
            _simulatorService.Value.SortIntermediatePoints();
        }

        internal void DisableSimulatorMode()
        {
            // IsValueCreated prevents resolving the service only to unsubscribe when simulation
            // never touched it.
            if (_simulatorService.IsValueCreated)
                _simulatorService.Value.CurrentDateTimeChanged -= SimulatorService_CurrentDateTimeChanged;
            _builder.State = _defaultCompilerState;
            // The handler is copied inside FireSimulatorStoped before ClearSimulatorEvents nulls
            // the field, so the posted notification still reaches the subscribers of this run.
            FireSimulatorStoped();
            ClearSimulatorEvents();
        }

        private void FireSimulatorStoped()
        {
            var handler = simulatorStoped;
            if (handler != null)
            {
                // The handler call and the view refresh run on the captured context; with no
                // context, nothing is posted.
                _context?.Post(a =>
                {
                    handler.Invoke(this, EventArgs.Empty);
                    _document.SmartRefreshAllViews();
                }, null);
            }
        }

        protected void FireCompletedAnalysis(ProgramItem programItems)
        {
            CompletedAnalysis?.Invoke(this, programItems);
        }

        public void CompilePrograms(ProgramItem programItem, CancellationToken cancellationToken)
        {
            _builder.CompilingElements(programItem.Program, programItem.Elements, cancellationToken);
        }
        
        public async Task StepRunning(ProgramItem programItem, CancellationToken cancellationToken)
        {
            // BeforeRunningStep and AfterRunningStep bracket one simulation step, and the views
            // are refreshed after the step's compilations finish.
            BeforeRunningStep?.Invoke(this, programItem);
            await StepOverCompilingAsync(programItem, cancellationToken).WithAggregatedExceptions();
            AfterRunningStep?.Invoke(this, programItem);
            _document.SmartRefreshAllViews();
        }

        private async Task StepOverCompilingAsync(ProgramItem programItem, CancellationToken cancellationToken)
        {
            // The control point is registered with ValueCycleMs, the same cycle length passed to
            // RunIntermediateStep below.
            _simulatorService.Value.AddControlPoint(_simulatorService.Value.ValueCycleMs);
            TimeSpan timeNext = TimeSpan.Zero;
            // The handler keeps the latest simulator time published during the step; the finally
            // block disposes the registration, so it ends with the step.
            var simulatorCurrentTimeChanged = DomainEvents.RegisterHandler<SimulatorCurrentTimeChangedEvent>(ev =>
                {
                    timeNext = ev.CurrentTime;
                });
            try
            {
                await Task.Factory.StartNew(()=>
                {
                    try
                    {
                        Monitor.Enter(_lock);
                        // For each intermediate time, the clock is moved and the whole program is
                        // recompiled, so three intermediate times mean three compilations in one
                        // step.
                        foreach (var currentTime in _simulatorService.Value.RunIntermediateStep(_simulatorService.Value.ValueCycleMs))
                        {
                            _simulatorService.Value.StepTime(currentTime);
                            CompilePrograms(programItem, cancellationToken);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_lock);
                    }
                }, cancellationToken).WithAggregatedExceptions();
                // If no time-changed event arrived during the step, timeNext stays zero and both
                // the views and the time panel are left as they are.
                if (timeNext == TimeSpan.Zero)
                {
                    return;
                }
                _document.RefreshAllViews();
                _mainForm.UpdatePanelTimeSimulator(timeNext);
            }
            finally
            {
                simulatorCurrentTimeChanged?.Dispose();
            }
        }

        public void AddElementWithError(IBuildingElement el, ClassError category)
        {
            Element sender = (Element)el;
            // Errors are recorded on the outermost element, or on the sender when it has no root.
            Element root = sender.GetRootElement() ?? sender;
            var drawing = (DrawingDocument)root.Drawing;
            // An element that is not placed in a drawing is ignored.
            if (drawing == null)
            {
                return;
            }
            // Marking and refresh are posted to the UI context because this can be called from the
            // background task in StepOverCompilingAsync.
            _context?.Post(a =>
            {
                drawing.AddErrorsElement(root, category);
                drawing.SmartRefreshAllViews();
            }, null);
        }

        public void AddInputValuePullingCode(BaseVariable variable, GlobalVariableIndex address, ProgramCode programCode, ISynchronizationContext context)
        {
            // The address is ignored here; the input is loaded by variable id alone.
            AddLoadInputVariableCode(variable.Id, programCode, context);
        }

        protected void AddLoadInputVariableCode(int variableId, ProgramCode programCode, ISynchronizationContext context)
        {
            // Builds a constant element for FB.InputVariable that carries the variable id into
            // programCode.
            Owen.Compiling.Export.ConstantElement<int>.Create(FB.InputVariable, variableId).Build(programCode, this, context);
        }

        private void ClearSimulatorEvents()
        {
            simulatorStoped = null;
        }

        public uint GetSimulatorTime()
        {
            // Returns 0 while simulation is off. Reading Value still resolves the service on first
            // call.
            if (_simulatorService.Value.Enabled == false)
                return 0;
            return _simulatorService.Value.GetTime();
        }

        public bool GetSimulatorModeEnabled()
        {
            return _simulatorService.Value.Enabled;
        }

        public DateTime GetSimulatorCurrentDateTime()
        {
            // DateTime.MinValue stands for simulation being off.
            if (!_simulatorService.Value.Enabled)
                return DateTime.MinValue;
            return _simulatorService.Value.GetCurrentDateTime();
        }

        public void AddIntermediateSimulatorPoint(DateTime dateTime)
        {
            _simulatorService.Value.AddIntermediatePoint(dateTime);
        }

        public void AddIntermediateSimulatorPoint(uint timeInterval, uint currentTime)
        {
            _simulatorService.Value.AddIntermediatePoint(timeInterval, currentTime);
        }

        /// <summary>
        /// The base version emits nothing; derived compilers may override it.
        /// </summary>
        public virtual void GenerateDemultiplexerCode(int variableId, GlobalVariableIndex inputVariableIndex, ProgramCode program, ISynchronizationContext synchronization)
        {

        }
    }
}
