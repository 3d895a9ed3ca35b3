/*
 * Runs online debugging of a drawn relay program against a device and keeps the drawing refreshed
 * with live values. AttachToDeviceProgram marks the service running and swaps in a new window
 * cancellation source. While attached, it listens for debug-value repository events, builds the
 * first command block, then polls the device until that source is cancelled.
 * UpdateCurrentCommandBlock recompiles the program and replaces the device command block, and each
 * new call cancels the one before it. Pause and DetachFromDeviceProgram end the polling by
 * cancelling the window source, and Stop also disposes it.
 */
using AQteck.OnlineDebugOpenHost;
using AQteck.OnlineDebugOpenHost.Commands;
using Nevron.Dom;
using Nevron.Diagram;
using Owen.Compiling;
using Owen.Compiling.OnlineDebugging;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    /// <summary>
    /// Besides debugging, it paints value shapes' backgrounds for IValueShapeBackgroundService, and
    /// it answers every reference request with NotSupportedException.
    /// </summary>
    internal sealed class DrawingOnlineDebuggingService : IDrawingOnlineDebuggingService, INService, Nevron.Dom.INReferenceProvider, IDisposable, IValueShapeBackgroundService
    {
        /// <summary>
        /// Start, Pause and Stop change this status, and Stop does nothing while it is Stopped.
        /// </summary>
        private ServiceStatus _status = ServiceStatus.Stopped;

        private readonly ProgramItem _programItem;
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Governs one attach: the polling loop watches its token, and every command block update
        /// is cancelled through it. AttachToDeviceProgram replaces it, and Stop cancels and
        /// disposes it.
        /// </summary>
        private CancellationTokenSource _updateWindowCancellation;
        /// <summary>
        /// Holds the newest command block update; each new update swaps in its own source and
        /// cancels the previous one, so only the latest rebuild finishes.
        /// </summary>
        private CancellationTokenSource _updateCommandBlockCancellation;
        private readonly AllowedOnlineDebugMode _allowedOnlineDebugMode;
        private readonly DebuggingSettingsViewModel _debugSettings;
        private bool _disposed;
        private readonly IVisibleElementSpecification _visibleElementSpecification;
        private readonly DebugValueRepository _debugValueRepository;
        private readonly IDomainEventHandler<StFunctionBuildingStartedEvent> _stFunctionBuildingEventHandler;
        private readonly BuildCommandBlockService _buildProgramCommandBlockService;
        private readonly SetPinShapeStyleService _setPinShapeStyleService;

        public string Name { get; set; } = "DrawingOnlineDebuggingService";

        public DrawingOnlineDebuggingService
        (
            ProgramItem programItem,
            ITaskManager taskManager,
            AllowedOnlineDebugMode allowedOnlineDebugMode,
            DebuggingSettingsViewModel debugSettings,
            IVisibleElementSpecification visibleElementSpecification, 
            DebugValueRepository debugValueRepository,
            IDomainEventHandler<StFunctionBuildingStartedEvent> stFunctionBuildingEventHandler
        )
        {  
            _programItem = programItem;
            _taskManager = taskManager;
            _allowedOnlineDebugMode = allowedOnlineDebugMode;
            _updateWindowCancellation = new CancellationTokenSource();
            _debugSettings = debugSettings;
            _visibleElementSpecification = visibleElementSpecification;
            _debugValueRepository = debugValueRepository;
            _stFunctionBuildingEventHandler = stFunctionBuildingEventHandler;
            // In each command block built by this service, no gap between instructions exceeds 32767.
            _buildProgramCommandBlockService = new BuildCommandBlockService(maxInstructionNumber: 32767);
            _setPinShapeStyleService = new SetPinShapeStyleService();
        }

        public async Task AttachToDeviceProgram(IOnlineDebuggingSchemeView debuggingSchemeView, CancellationToken token)
        {
            Start();

            // The old source is cancelled so that a polling loop or update from an earlier attach
            // stops; the new source governs this attach only.
            var updateWindowCancellationOld = Interlocked.Exchange(ref _updateWindowCancellation, new CancellationTokenSource());
            updateWindowCancellationOld.TryCancel();
            updateWindowCancellationOld.Dispose();

            // The lambda reads the field when the caller cancels, so cancellation reaches
            // whichever window source is current at that moment.
            using (token.Register(() => { _updateWindowCancellation.TryCancel(); }))
            {
                // Both repository handlers stay registered only while this method awaits; once
                // polling ends they are disposed, so later repository changes no longer rebuild
                // the block.
                using (DomainEvents.RegisterHandler<FixDebugValueWasRemovedFromRepositoryEvent>(e =>
                {
                    OnFixDebugValueWasRemovedFromRepository(debuggingSchemeView);
                }))
                {
                    using (DomainEvents.RegisterHandler<DebugValueWasAddedToRepositoryEvent>(e =>
                    {
                        OnDebugValueWasAddedToRepository(e, debuggingSchemeView);
                    }))
                    {
                        // Captured once, so the polling loop below stops only when this attach's
                        // source is cancelled.
                        var updateWindowToken = _updateWindowCancellation.Token;

                        _allowedOnlineDebugMode.StartProgram();

                        // A zero delay builds the block at once instead of the 300 debounce used
                        // by default.
                        await UpdateCurrentCommandBlock(debuggingSchemeView, delayMs: 0).WithAggregatedExceptions();

                        await UpdateVisibleWindowWithDelayAsync(debuggingSchemeView, updateWindowToken).WithAggregatedExceptions();
                    }
                }
            }
        }

        public void DetachFromDeviceProgram()
        {
            _allowedOnlineDebugMode.StopProgram();

            Pause();
        }

        /// <summary>
        /// Debounced rebuild: waits delayMs through the task manager, then clears the
        /// visible-element specification and the debug commands, compiles, and installs a new
        /// command block along with a reset block derived from the old and the new one. Because
        /// every call cancels the previous call's source, several calls made within 300 of each
        /// other collapse into the last one.
        /// </summary>
        public async Task UpdateCurrentCommandBlock(IOnlineDebuggingSchemeView drawingView, int delayMs = 300)
        {
            // After Pause or Stop the window source is cancelled, so no rebuild may start until
            // the next attach replaces it.
            if (_updateWindowCancellation.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            var windowToken = _updateWindowCancellation.Token;

            var updateTaskCancellationOld = Interlocked.Exchange(ref _updateCommandBlockCancellation, new CancellationTokenSource());
            updateTaskCancellationOld?.TryCancel();

            using (var cancellation = _updateCommandBlockCancellation)
            {
                // Cancelling the window also cancels this update.
                using (windowToken.Register(() => { cancellation.Cancel(); }))
                {
                    // The ST function building handler is registered only for this update, so
                    // building events raised while the programs compile reach it.
                    using (DomainEvents.RegisterHandler<StFunctionBuildingStartedEvent>(_stFunctionBuildingEventHandler.Handle))
                    {
                        var token = cancellation.Token;
                        // A false result from the task manager, or cancellation during the delay,
                        // ends the update quietly without touching the current block.
                        if
                        (
                            (
                                await _taskManager.StartTaskWithDelayAsync(delayMs, cancellation).WithAggregatedExceptions() == false
                            )
                            || token.IsCancellationRequested
                        )
                        {
                            return;
                        }

                        // The specification and the debug commands are cleared before compiling,
                        // so the new block is rebuilt from nothing.
                        _visibleElementSpecification.Reset();
                        _allowedOnlineDebugMode.ClearDebugCommands();

                        try
                        {
                            await drawingView.CompilePrograms(_programItem, token).WithAggregatedExceptions();

                            token.ThrowIfCancellationRequested();

                            // The old block is read before it is replaced because the reset block
                            // is computed from both blocks.
                            var oldCommandBlock = _allowedOnlineDebugMode.GetCurrentCommandBlock();
                            var newCommandBlock = _allowedOnlineDebugMode.BuildCurrentCommandBlock(_buildProgramCommandBlockService);
                            _allowedOnlineDebugMode.SetCurrentCommandBlock(newCommandBlock);
                            _allowedOnlineDebugMode.SetCommandBlockForReset(_buildProgramCommandBlockService.CalculateCommandBlockForReset(oldCommandBlock, newCommandBlock));
                        }
                        catch (Exception e) when (e is not OperationCanceledException)
                        {
                            token.ThrowIfCancellationRequested();
                            
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the service first, cancelling polling, and then tells the device mode to leave
        /// debugging.
        /// </summary>
        public void DisableDebugMode()
        {
            Stop();

            _allowedOnlineDebugMode.ExitFromDebugMode();
        }

        /// <summary>
        /// Yields the elements that are present on the active layer. A macro input is replaced by
        /// its parent element, found by unique id, and is skipped if no parent is found; macro
        /// outputs are skipped. Several macro inputs with the same parent yield that parent several
        /// times.
        /// </summary>
        public IEnumerable<Element> GetAssembledElementsFromDocument(NDrawingDocument document)
        {
            foreach (Element element in _programItem.Elements.OfType<Element>())
            {
                if (element is MacroInput macroInput)
                {
                    var parentElement = document.ActiveLayer.GetChildFromUniqueId(macroInput.UniqueIdParentElement) as Element;
                    if (parentElement == null)
                        continue;

                    yield return parentElement;

                    continue;
                }
                else if (element is MacroOutput)
                {
                    continue;
                }
                else if (document.ActiveLayer.Nodes.Any(item => item == element))
                {
                    yield return element;
                }
            }
        }

        public object ProvideReference(Type referenceType)
            => throw new NotSupportedException();

        public void Start()
        {
            _status = ServiceStatus.Running;
        }

        /// <summary>
        /// Once stopped, the disposed source stays in the field until AttachToDeviceProgram swaps
        /// in a new one.
        /// </summary>
        public void Stop()
        {
            if (_status == ServiceStatus.Stopped)
            {
                return;
            }

            _updateWindowCancellation.TryCancel();
            _updateWindowCancellation.Dispose();

            _status = ServiceStatus.Stopped;
        }

        /// <summary>
        /// Polling is cancelled only when running, yet the status becomes Paused from any state,
        /// including Stopped.
        /// </summary>
        public void Pause()
        {
            if (_status == ServiceStatus.Running)
            {
                _updateWindowCancellation.TryCancel();
            }

            _status = ServiceStatus.Paused;
        }

        /// <summary>
        /// Only sets the status back to Running; polling restarts only through a new attach.
        /// </summary>
        public void Resume()
        {
            if (_status != ServiceStatus.Paused)
            {
                return;
            }
            Start();
        }

        public void Restart()
        {
            Start();
        }

        public ServiceStatus Status => _status;

        /// <summary>
        /// The flag makes repeated calls harmless; both cancellation sources are disposed only
        /// once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _updateWindowCancellation?.Dispose();
            _updateCommandBlockCancellation?.Dispose();

            _disposed = true;
        }

        /// <summary>
        /// Does nothing unless the settings enable background changes; the configured colour value
        /// is cast to Color.
        /// </summary>
        public void SetShapeBackgroundAsModified(ShapeValue shape)
        {
            if (_debugSettings.IsChangeBackgroundValue == false)
            {
                return;
            }

            shape.SetBackgroundColor((Color)_debugSettings.ColorBackgroundValue.Value);
        }

        public void SetShapeBackgroundAsUnmodified(ShapeValue shape)
        {
            if (_debugSettings.IsChangeBackgroundValue == false)
            {
                return;
            }

            shape.SetBackgroundColor(NativeMethods.backgroundColorDefault);
        }

        /// <summary>
        /// Event handler, hence async void: an exception thrown here is not returned to any caller.
        /// Cancellation is ignored. A writing command that did not fit in the block removes the
        /// added value, resets the pin's look and shows a notification. Any other failure is
        /// rethrown wrapped in OnlineDebuggingException.
        /// </summary>
        private async void OnDebugValueWasAddedToRepository
        (
            DebugValueWasAddedToRepositoryEvent @event,
            IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            try
            {
                await UpdateCurrentCommandBlock(debuggingSchemeView, delayMs: 0).WithAggregatedExceptions();
            }
            catch (AggregateException e)
            {
                // Flatten and GetBaseException unwrap nested aggregates down to the innermost
                // cause that the switch tests.
                var exception = e.Flatten().GetBaseException();

                switch (exception)
                {
                    case OperationCanceledException:
                        return;
                    case WritingCommandWasNotAddedToBlockException writingCommandWasNotAddedToBlockException:
                        // The added value is taken out of the repository so that the repository
                        // matches the block actually installed.
                        _debugValueRepository.RemoveValue(@event.PinShape);

                        _setPinShapeStyleService.SwitchToDefaultState(@event.PinShape);

                        debuggingSchemeView.ShowNotification(Brand.Current.AppTitle, writingCommandWasNotAddedToBlockException.Message, OwenSystemImages.Exclamation);
                        return;
                    default:
                        throw new OnlineDebuggingException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Rebuilds after a fixed value is removed. Cancellation is ignored and a rejected writing
        /// command only shows a notification; having no default case, it rethrows no other
        /// exception.
        /// </summary>
        private async void OnFixDebugValueWasRemovedFromRepository(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            try
            {
                await UpdateCurrentCommandBlock(debuggingSchemeView, delayMs: 0).WithAggregatedExceptions();
            }
            catch (AggregateException e)
            {
                var exception = e.Flatten().GetBaseException();

                switch (exception)
                {
                    case OperationCanceledException: 
                        return;
                    case WritingCommandWasNotAddedToBlockException writingCommandWasNotAddedToBlockException:
                        debuggingSchemeView.ShowNotification(Brand.Current.AppTitle, writingCommandWasNotAddedToBlockException.Message, OwenSystemImages.Exclamation);
                        return;
                }
            }
        }

        /// <summary>
        /// Polling loop: each pass brackets a device sync and a view refresh with a TimeInterval
        /// begun at 200 and ended with the token. An ObjectDisposedException during sync is ignored
        /// and the pass still refreshes.
        /// </summary>
        private async Task UpdateVisibleWindowWithDelayAsync
        (
            IOnlineDebuggingSchemeView drawingView,
            CancellationToken token
        )
        {
            var timerInterval = new TimeInterval();

            try
            {
                while (token.IsCancellationRequested == false)
                {
                    try
                    {
                        timerInterval.Begin(200);

                        await _allowedOnlineDebugMode.SynchronizeCurrentCommandBlockWithDevice(token).WithAggregatedExceptions();
                    }
                    catch (ObjectDisposedException)
                    { }
                    catch (AggregateException e)
                    {
                        // Handle rethrows an AggregateException if any inner exception is not a
                        // cancellation, sending it to the outer catch. When all inner exceptions
                        // are cancellations, continue goes back to the token check, which ends the
                        // loop.
                        e.Flatten().Handle(item => item is OperationCanceledException);
                        continue;
                    }

                    drawingView.Refresh();

                    await timerInterval.End(token).WithAggregatedExceptions();
                }
            }
            catch (AggregateException e)
            {
                // Device failures end the loop here and are turned into domain events by
                // HandleException.
                HandleException(e.Flatten().GetBaseException(), drawingView);
            }
            catch (Exception ex)
            {
                HandleException(ex, drawingView);
            }
            finally
            {
                timerInterval.Dispose();
            }
        }

        /// <summary>
        /// Turns device failures into domain events. Cancellation and disposal are ignored, and
        /// anything else is rethrown with its stack trace kept. Inside the polling method, that
        /// rethrow faults the returned task.
        /// </summary>
        private static void HandleException(Exception exception, IOnlineDebuggingSchemeView drawingView)
        {
            if (exception is OperationCanceledException or ObjectDisposedException)
            {
                return;
            }

            switch (exception)
            {
                // A timeout and an IO error both count as the device not answering.
                case TimeoutException:
                case IOException:
                    DomainEvents.Raise(new DeviceNotAnsweredEvent(drawingView));
                    break;
                // Each known command status raises its own event; any other status is rethrown.
                case DebugCommandException debugCommandException:
                    switch (debugCommandException.CommandStatus)
                    {
                        case DebugCommandStatus.NotReadyDeviceHasSufferedKz:
                            DomainEvents.Raise(new DeviceWasRestartedEvent(drawingView));
                            break;
                        case DebugCommandStatus.ProgramDebuggingIsDisabled:
                            DomainEvents.Raise(new ProgramWasDisabledEvent(drawingView));
                            break;
                        case DebugCommandStatus.DebugDataIsNotPresent:
                            DomainEvents.Raise(new DeviceDataNotReadyEvent(drawingView));
                            break;
                        default:
                            ExceptionDispatchInfo.Capture(exception).Throw();
                            break;
                    }
                    break;
                default:
                    ExceptionDispatchInfo.Capture(exception).Throw();
                    break;
            }
        }
    }
}
