/*
 * Runs the scheme simulator: it keeps simulated time and date, steps the compiled program on a
 * timer, and holds the commands applied around compilation plus the watched variables. StartTimer
 * arms a one-shot thread-pool timer whose callback posts to the synchronization context captured
 * in the constructor. OnPostCallback then awaits one step through ISimulationController and
 * re-arms the timer, so timer steps never overlap and stopping only needs the _timerEnabled flag.
 * StepTime advances nextTime and the date provider by the same span. Stop also drops the current
 * program, snapshots the watch list and cancels pending before-compile commands.
 */
using Nevron.Dom;
using Owen.ExternalInterfaces.Interfaces;
using Nevron;
using Owen.ProgrammableRelay;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Presenters;
using System;
using System.Collections.Generic;
using ProgramRelayFBD.Strategies;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	public sealed class DrawingSimulationService : IDisposable, ITimeSource, ISelectableElement, INService, INReferenceProvider, IValueShapeBackgroundService, IAddCompileCommandService
	{
		#region Public Constants

		/// <summary>
		/// Lower bound enforced by the MaxTimeCycle setter.
		/// </summary>
		public const uint MinTimeCycle = 1;

		#endregion

		#region Public Events

		internal event EventHandler CurrentDateTimeChanged;

		#endregion

		#region Declaration Fields

		private readonly IDateTimeProvider _dateTimeProvider;

		private bool _disposed;

		/// <summary>
		/// Created without a due time, so it fires only after StartTimer or OnPostCallback calls
		/// Change.
		/// </summary>
		private readonly System.Threading.Timer _timer;

		/// <summary>
		/// Simulated time since the last ResetTime.
		/// </summary>
		private TimeSpan nextTime;

		private bool enabledClock;

		private readonly List<ICanceledCommand<ProgramCode>> _beforeCompileCommands;
		private readonly Queue<ICommand<ProgramCode>> _afterCompileCommands;
		private readonly DebuggingSettingsViewModel _simulatorSettings;
		private readonly VariablesWatchViewModel _variablesWatchViewModel;
		private ProgramCode _currentProgram;
		/// <summary>
		/// Watch list snapshot taken by ResetWatchList when simulation stops and reloaded by
		/// SetCurrentProgram.
		/// </summary>
		private List<BaseVariableInfo> _watchVariableDescriptors;
		private uint valueCycleMs = 100;
        private uint maxTimeCycle = uint.MaxValue;
		private ScaleTimeCycle scaleTimeCycle = ScaleTimeCycle.Ms;
		/// <summary>
		/// Accessed with volatile reads and writes because the timer callback runs on a thread-pool
		/// thread; nonzero means timer steps may continue.
		/// </summary>
		private byte _timerEnabled;
		private int _timerInterval = 100;
		private IAsyncCommand _commandStepSimulator;
		private Nevron.Dom.ServiceStatus _status = Nevron.Dom.ServiceStatus.Stopped;
		/// <summary>
		/// Captured from the constructing thread; every timer step is posted here.
		/// </summary>
		private readonly SynchronizationContext _syncContext;
		private ICycleTimeArbiter _elementWithMinCycleTime;
		private readonly IntermediateSimulatorTool _intermediateSimulatorTool;
		private IStatusBarOwner _statusBarOwner;
		private ISimulationController _simulationController;

		#endregion

		#region Public Properties

		public ICycleTimeArbiter ElementWithMinCycleTime { get => _elementWithMinCycleTime; set => _elementWithMinCycleTime = value; }

		public int TimerInterval { get => _timerInterval; set => _timerInterval = value; }

		internal FormatValue FormatIntegerValue => _simulatorSettings.FormatValue;

		internal bool EnabledClock { get => enabledClock; set => enabledClock = value; }

		internal TimeSpan CurrentTime => nextTime;

		internal ScaleTimeCycle ScaleTimeCycle { get => scaleTimeCycle; set => scaleTimeCycle = value; }

		/// <summary>
		/// Integer division by the numeric value of the scale, so the result is truncated.
		/// </summary>
		internal uint MaxTimeCycleWithScale => MaxTimeCycle / (uint)scaleTimeCycle;

		/// <summary>
		/// Values below MinTimeCycle are raised to it, so 0 becomes 1.
		/// </summary>
		internal uint MaxTimeCycle { get => maxTimeCycle; set => maxTimeCycle = Math.Max(value, MinTimeCycle); }

		internal uint ValueCycleMsWithScale => ValueCycleMs / (uint)scaleTimeCycle;

		internal uint ValueCycleMs { get => valueCycleMs; set => valueCycleMs = value; }

		public bool Enabled => _status == Nevron.Dom.ServiceStatus.Running;

		internal VariablesWatchViewModel WatchViewModel => _variablesWatchViewModel;

		public bool TimerEnabled => _timerEnabled != 0;

		/// <summary>
		/// Null is rejected; the constructor defaults this command to AsyncActionCommand.Empty.
		/// </summary>
		public IAsyncCommand SimulateStepCommand { get =>_commandStepSimulator; set =>_commandStepSimulator = value ?? throw new ArgumentNullException(nameof(value)); }

		#endregion

		#region Constructors And Destructors

		internal DrawingSimulationService(DebuggingSettingsViewModel simulatorSettings, VariablesWatchViewModel variablesWatchViewModel,
			IDateTimeProvider dateTimeProvider, IStatusBarOwner statusBarOwner, ISimulationController simulationController)
		{
            _dateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
			_statusBarOwner = statusBarOwner;
            _simulationController = simulationController;


			_simulatorSettings = simulatorSettings ?? throw new ArgumentNullException(nameof(simulatorSettings));

			_timer = new System.Threading.Timer(OnTimerCallback);

			_beforeCompileCommands = new List<ICanceledCommand<ProgramCode>>();
			_afterCompileCommands = new Queue<ICommand<ProgramCode>>();

			_variablesWatchViewModel = variablesWatchViewModel ?? throw new ArgumentNullException(nameof(variablesWatchViewModel));

			_watchVariableDescriptors = new List<BaseVariableInfo>();
			
			_commandStepSimulator = AsyncActionCommand.Empty;
			_syncContext = SynchronizationContext.Current;
			_intermediateSimulatorTool = new IntermediateSimulatorTool(this);

			// Simulated date starts at the wall-clock time of construction; ResetTime does not
			// touch it.
			_dateTimeProvider.ResetTo(DateTime.Now);
		}

		#endregion

		#region Private Methods

		private void OnTimerCallback(Object state)
		{
            //выполнение останавливалось дианостическим тулом - поэтому добавили еще одну проверку ... timerEnebled
            if (Thread.VolatileRead(ref _timerEnabled) == 0)
			{
				return;
			}

			// Hands the step to the captured context; the timer is not re-armed here, because
			// OnPostCallback does that after the step.
			_syncContext.Post(OnPostCallback, null);
		}

		internal void StartTimer()
		{
			Thread.VolatileWrite(ref _timerEnabled, 1);

			// One-shot: the period is Infinite, so a new tick comes only when OnPostCallback
			// re-arms the timer after the previous step.
			_timer.Change(_timerInterval, Timeout.Infinite);
		}

		internal void StopTimer()
		{
			// Leaves the timer untouched; a tick already due still fires but returns without
			// posting, and nothing re-arms it.
			Thread.VolatileWrite(ref _timerEnabled, 0);
		}

		public void AddBeforeCompileCommand(ICanceledCommand<ProgramCode> command)
		{
			// IndexOf compares by equality, so an equal command already queued is cancelled and
			// replaced, and the new one goes to the end.
			var indexDuplicateCommand = _beforeCompileCommands.IndexOf(command);
			if (indexDuplicateCommand >= 0)
			{
				_beforeCompileCommands[indexDuplicateCommand].Cancel();
				_beforeCompileCommands.RemoveAt(indexDuplicateCommand);
			}

			_beforeCompileCommands.Add(command);
		}

		internal void ExecuteBeforeCompileCommands(ProgramCode program)
		{
			_variablesWatchViewModel.ResetModifiedVariables();

			foreach (var command in _beforeCompileCommands)
			{
				command.Execute(program);
			}

			// Cleared after execution, so each command runs for one compilation only.
			_beforeCompileCommands.Clear();
		}

		public void AddAfterCompileCommand(ICommand<ProgramCode> command)
		{
			_afterCompileCommands.Enqueue(command);
		}

		internal void ExecuteAfterCompileCommands(ProgramCode program)
		{
			// Drains in FIFO order; commands enqueued while executing run in the same loop.
			while (_afterCompileCommands.Count > 0)
			{
				_afterCompileCommands.Dequeue().Execute(program);
			}
		}

		internal void StepTime(uint valueMs)
		{
			int seconds = 0, milliseconds;
			// Larger values are split into seconds and milliseconds because Convert.ToInt32 would
			// overflow: 3,000,000,000 ms gives 3,000,000 s and 0 ms.
			if (valueMs > Int32.MaxValue)
			{
				seconds = (Int32)(valueMs / 1000);
				milliseconds = (Int32)(valueMs % 1000);
			}
			else
			{
				milliseconds = Convert.ToInt32(valueMs);
			}

			// TimeSpan normalizes the milliseconds argument, so 1500 ms becomes 1.5 s.
			var timeSpan = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: seconds, milliseconds: milliseconds);

			nextTime = nextTime.Add(timeSpan);
			DomainEvents.Raise(new SimulatorCurrentTimeChangedEvent(nextTime));
			// The date provider advances by the same span, keeping GetDate in step with GetTime.
			_dateTimeProvider.Add(timeSpan);
		}

		internal void ResetTime()
		{
			// Only the simulated time returns to zero; the date provider keeps its value.
			nextTime = new TimeSpan();
			DomainEvents.Raise(new SimulatorCurrentTimeChangedEvent(nextTime));
		}

		internal void ResetWatchList()
		{
			// Snapshots the watched variables before the view model is reset, so SetCurrentProgram
			// can restore them for the next run.
			_watchVariableDescriptors = _variablesWatchViewModel.SourceVariables.Select(item => item.InfoVariable).ToList();
			_variablesWatchViewModel.Reset();
		}

		public uint GetTime()
		{
			// Wraps the total milliseconds modulo uint.MaxValue to fit the uint result:
			// 4,294,967,296 ms gives 1.
			return (UInt32)(nextTime.TotalMilliseconds % 4294967295d);
		}

		public DateTime GetDate()
		{
            return _dateTimeProvider.GetCurrentDateTime();
		}

		#endregion

		#region Public Methods

		#region IService Members

		public void Start()
		{
			if (_status == Nevron.Dom.ServiceStatus.Running)
			{
				return;
			}

			// Start does not arm the timer; it only resets time, turns the clock off and marks the
			// service running. A call while already running does nothing.
			ResetTime();
			enabledClock = false;
			_status = Nevron.Dom.ServiceStatus.Running;
		}

		public void Stop()
		{
			if (_status != Nevron.Dom.ServiceStatus.Running)
			{
				return;
			}

			// Halts timer stepping, forgets the program so GetVariable fails, snapshots the watch
			// list, then cancels queued before-compile commands.
			StopTimer();

			_currentProgram = null;

			ResetWatchList();

			CancelCompilationCommands();

			_status = Nevron.Dom.ServiceStatus.Stopped;
		}

		public void Pause()
		{
			// Pause and Resume map to Stop and Start, so resuming resets simulated time.
			Stop();
		}

		public void Resume()
		{
			Start();
		}

		public void Restart()
		{
			// Because Start returns early while running, Restart does nothing when the service is
			// already running.
			Start();
		}

		public string Name
		{
			// The name is fixed; assignments are ignored.
			get => nameof(DrawingSimulationService);
			set { }
		}

		public Nevron.Dom.ServiceStatus Status
		{
			get => _status;
		}

		#endregion
		#region IShapeConfigure Members

		public void SetShapeBackgroundAsModified(ShapeValue shape)
		{
			// Colouring happens only when it is enabled in the debugging settings.
			if (_simulatorSettings.IsChangeBackgroundValue == false)
			{
				return;
			}
			shape.SetBackgroundColor((System.Drawing.Color)_simulatorSettings.ColorBackgroundValue.Value);
		}

		public void SetShapeBackgroundAsUnmodified(ShapeValue shape)
		{
			if (_simulatorSettings.IsChangeBackgroundValue == false)
			{
				return;
			}

			shape.SetBackgroundColor(NativeMethods.backgroundColorDefault);
		}

		#endregion

		internal IRealVariable GetVariable(IVariableDescriptor variableDescriptor)
		{
			if (variableDescriptor == null)
			{
				throw new ArgumentNullException(nameof(variableDescriptor));
			}

			// Variables can be resolved only after SetCurrentProgram supplies a compiled program.
			if (_currentProgram == null)
			{
				throw new InvalidOperationException(Properties.Resources.UserProgramWasNotCompiled);
			}

			return variableDescriptor.GetVariable(_currentProgram);
		}

		internal void SetCurrentProgram(ProgramCode program)
		{
			_currentProgram = program;
			// Repopulates the watch view from the snapshot saved by ResetWatchList.
			_variablesWatchViewModel.InitializeVariables(_watchVariableDescriptors, program);
		}

		internal void AddVariablesToWatchList(IEnumerable<BaseVariableInfo> variableDescriptors)
		{
			if (_currentProgram == null)
			{
				throw new InvalidOperationException(Properties.Resources.VariableNotAdded);
			}
			_variablesWatchViewModel.AddVariableDescriptors(variableDescriptors);
		}

		internal void RemoveVariableFromWatchList(Guid variableDescriptorId)
		{
			// Removal edits the stored snapshot, so it is only allowed while stopped; every entry
			// with that id is removed.
			if (_status == Nevron.Dom.ServiceStatus.Running)
			{
				throw new InvalidOperationException(Properties.Resources.DescriptorNotRemovedWhenSimulatorIsEnabled);
			}

			_watchVariableDescriptors.RemoveAll(item => Equals(item.UniqueId, variableDescriptorId));
		}

		internal async Task RunSimulateStep()
		{
			await ExecuteSimulatorStepCommand().WithAggregatedExceptions();
		}

		public DateTime GetCurrentDateTime()
		{
			return _dateTimeProvider.GetCurrentDateTime();
		}

		#region ITimeSource Members

		public void SortIntermediatePoints()
		{
			_intermediateSimulatorTool.ReorderResults();
		}

		public void AddControlPoint(UInt32 timeInterval)
		{
			_intermediateSimulatorTool.AddResult(timeInterval, true);
		}

		public void AddIntermediatePoint(UInt32 timeInterval, UInt32 currentTime)
		{
			_intermediateSimulatorTool.AddResult(timeInterval, currentTime, false);
		}

		public void AddIntermediatePoint(DateTime dateTime)
		{
			_intermediateSimulatorTool.AddResult(dateTime);
		}

		public IEnumerable<UInt32> RunIntermediateStep(UInt32 timeInterval)
		{
			return _intermediateSimulatorTool.Step(timeInterval);
		}

		#endregion

		#endregion

		#region Implementation of IDisposable

		public void Dispose()
		{
			// Calls after the first do nothing; only the timer is disposed.
			if (_disposed)
			{
				return;
			}

			_timer.Dispose();

			_disposed = true;
		}
		#endregion

		#region ISelectableElement Members

		public string Title => Properties.Resources.SimulatorTitle;

		public object GetSelectableElementProperty()
		{
			return this;
		}

		#endregion

		#region INReferenceProvider Members

		public object ProvideReference(Type referenceType)
		{
			// No references are provided; every call throws.
			throw new NotSupportedException();
		}

		#endregion

		private void CancelCompilationCommands()
		{
			// Cancels every pending before-compile command before discarding it, whereas
			// ExecuteBeforeCompileCommands runs them.
			_beforeCompileCommands.ForEach(item => item.Cancel());
			_beforeCompileCommands.Clear();
		}

		/// <summary>
		/// An async void method running on the captured context: exceptions must be caught here
		/// because none can reach a caller. ObjectDisposedException from a disposed timer is
		/// ignored.
		/// </summary>
		private async void OnPostCallback(Object state)
		{
			try
			{
				await ExecuteSimulatorStepCommand().WithAggregatedExceptions();

				var dueTime = -1;
				// Copies the current interval into the due time for the next one-shot tick.
				Interlocked.Exchange(ref dueTime, _timerInterval);

				_timer.Change(dueTime, Timeout.Infinite);
			}
			catch (ObjectDisposedException)
			{
			}
			catch (AggregateException ex)
			{
                // Errors are reported only while timer stepping is enabled. In either case the
                // timer is not re-armed, so automatic stepping ends after a failed step.
                if (Thread.VolatileRead(ref _timerEnabled) == 0) {
                    return;
                }

				// Shows the innermost exception of the flattened aggregate in the status bar.
				_statusBarOwner.SetExclamationMessage(ex.Flatten().GetBaseException().ToString());
			}
		}

		private async Task ExecuteSimulatorStepCommand()
		{
			// Each step gets a fresh source; the controller receives it along with a delegate that
			// runs the step command with its token.
			var cancellationSource = new CancellationTokenSource();

			var token = cancellationSource.Token;

			try
			{
				await _simulationController.RunSimulationStep(
					() => _commandStepSimulator.ExecuteAsync(token)
					, cancellationSource).WithAggregatedExceptions();
			}
			catch (AggregateException aggregatedEx)
			{
				// Cancellation is swallowed: an exception passes if the token was cancelled or if
				// it is an OperationCanceledException. Handle rethrows any other exception in a
				// new AggregateException.
				aggregatedEx.Flatten().Handle(updateEx => token.IsCancellationRequested || updateEx is OperationCanceledException);
			}
			finally
			{
				// Disposed once the step completes or fails.
				cancellationSource.Dispose();
			}
		}

	}
}
