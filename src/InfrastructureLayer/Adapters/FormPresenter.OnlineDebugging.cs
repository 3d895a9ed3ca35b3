/*
 * Coordinates the main form's compile, simulation, variable-selection, online-debugging, tab,
 * undo/redo and new-project actions on top of injected services. Compile and simulation work is
 * handed to _compilationTaskLauncher.CancelPreviousTaskAndRunNext, and domain-event handlers are
 * registered around that work and removed when it ends. Enabling online debugging stops device
 * polling, switches the device through _onlineDebuggingService and starts an attach loop that is
 * not awaited. Device events raised during that loop show a message and call
 * DisableOnlineDebugMode, which reverses the switch and restarts polling. _mainFormState is the
 * shared state object that both switches notify, and ChangeMainFormState replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Views;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.MVP;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands, System.ComponentModel.INotifyPropertyChanged,
        ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IShowingMessage, IMacroesLoader, IMainPresenter,
        ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter, IDomainEventHandler<DomainLayer.Project.DeviceTargetWasDeployedEvent>,
        ILoadVisualizationModuleService
    {
        /// <summary>
        /// Iterator that builds the project property pages only when enumerated. The project
        /// information page always comes first; the algorithm page follows only when the settings
        /// repository holds an AlgorithmPropertiesModel.
        /// </summary>
        private IEnumerable<IProjectPropertyPage> CreatePages()
        {
            yield return new ProjectInformationView(this) { Text = Properties.Resources.ProjectInformation };

            // The empty property pattern matches any non-null result and binds it to model, so a
            // missing model yields one page instead of throwing.
            if (_projectSettingsModelRepo.GetOnlyOneModel<AlgorithmPropertiesModel>() is { } model)
            {
                yield return new AlgorithmPropertiesView(new ApplicationLayer.Presenters.AlgorithmPropertiesPresenter(model)) { Text = Properties.Resources.AlgorithmInformation };
            }
        }

        /// <summary>
        /// Отменяет компиляцию, если она была запущена
        /// </summary>
        internal Task CancelCompilationTask()
        {
            // Passes work that completes at once with false and has no cancellation source, so the
            // call's only real effect is the launcher's handling of the task that was running
            // before.
            return _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => Task.FromResult(false), null);
        }


        /// <summary>
        /// Запускает переданную задачу с возможностью отмены
        /// </summary>
        internal Task<TResult> RunCompilationTask<TResult>(
            Func<Task<TResult>> task, CancellationTokenSource cancellation)
        {
            // Thin pass-through that lets callers queue their own compile work and cancellation
            // source on the shared launcher.
            return _compilationTaskLauncher.CancelPreviousTaskAndRunNext(task, cancellation);
        }
        
        /// <summary>
        /// Runs one simulation step task on the compile launcher while ST function builds are
        /// routed to a simulation service.
        /// </summary>
        public async Task RunSimulationStep(Func<Task> task, CancellationTokenSource cancellation)
        {
            // Built fresh for each step from the ST function repository and context processor.
            SimulateFunctionElementService simulateStFunction = new SimulateFunctionElementService(
                _stFunctionRepository, _stContextProcessor);

            // While this registration is alive, every StFunctionBuildingStartedEvent raised during
            // the task runs a simulation step for that event's element and program. Disposal after
            // the await stops later builds from triggering steps.
            using (DomainEvents.RegisterHandler<StFunctionBuildingStartedEvent>(
                ev => simulateStFunction.RunStep(ev.Element, ev.Program)))
            {
                await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(task, cancellation).WithAggregatedExceptions();
            }
        }

        /// <summary>
        /// Runs a compiler with an external cancellation token and returns as soon as the token is
        /// cancelled, even if the compiler itself does not stop. Memory-use, compilation-completed
        /// and request-limit handlers are registered for the whole run.
        /// </summary>
        internal async Task RunCompilerWithCancellation(
            BaseCompiler compiler, CancellationToken cancellationToken)
        {
            // Completion source that exists only to be cancelled by the token. It never gets a
            // result, so it can only win the race below by being cancelled.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            CompiledFunctionRepository compiledFunctionRepository = new CompiledFunctionRepository();
            
            StFunctionBuildingStartedEventHandler stFunctionBuildingEventHandler = new StFunctionBuildingStartedEventHandler(
                    _stFunctionRepository, compiledFunctionRepository);

            // The request-limit handler throws a CompilerException with the resource text
            // converted from HTML. The other two forward memory usage to the status panel and
            // compilation completion to HandleCompilationCompletedEvent.
            using (DomainEvents.DomainEventRegistrationRemover registrationRemover = StartToAnalizeStFunctionComponents(
                stFunctionBuildingEventHandler, compiledFunctionRepository,
                DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
                .Union(DomainEvents.RegisterAsyncHandler<DomainLayer.ContainersVer2.Events.CompilationCompletedEvent>(HandleCompilationCompletedEvent))
                .Union(DomainEvents.RegisterHandler<DomainLayer.ContainersVer2.Master.AllowedRequestCountWasExceededEvent>(
                _ => throw new CompilerException(Properties.Resources.Master_AllowedRequestCountWasExceeded.FromHtml())))))
            {
                // The compiled output is written into this stream and is discarded with it when
                // the block ends.
                using (MemoryStream stream = new MemoryStream())
                {
                    // If the token is already cancelled, the callback runs right away, so the race
                    // below ends at once with a cancelled task.
                    using(cancellationToken.Register(() => taskSource.SetCanceled()))
                    {
                        // The same token is also given to the compiler so that it can stop itself.
                        Task<Owen.Compiling.ProgramItem> compilationTask = compiler.RunAsync(stream, false, null, cancellationToken);
                        // WhenAny returns the first task to finish. The second await observes that
                        // task, so a faulted compile or a cancelled source raises here instead of
                        // being dropped.
                        await (await Task.Factory.WhenAny(compilationTask, taskSource.Task)).WithAggregatedExceptions();
                    }
                }
            }
        }

        #region ISelectVariableService
        
        
        /// <summary>
        /// Opens the variable manager dialog for a drawing document and returns the chosen variable
        /// decorator. Analyzer and table-linkage trackers stay registered while the dialog is open
        /// and are disposed whether the dialog succeeds, is cancelled or fails.
        /// </summary>
        public VariableInfoBaseDecorator SelectVariableFromTable(IEnumerable<IVariablesTablePage> pages,
            BaseVariableInfo currentVariableInfo, DrawingDocument drawingDocument, string textNullablePage, System.Windows.Forms.IWin32Window owner)
        {
            VariableInfoManager manager = drawingDocument.ManagerInfoVariables;
            
            // Text typed into the extension panel is checked against the current device's code
            // page.
            ExtensionPanelPresenter extensionPanelPresenter = new ExtensionPanelPresenter(
                new ValidateTextByCodePageService(_currentDeviceDescription.CodePage));

            ManagerVariablesPresenter managerVariablesPresenter = CreateManagerVariablesPresenter(
                    pages, currentVariableInfo, textNullablePage, manager, extensionPanelPresenter);

            ConfigVariablesViewModel viewConfig = _sessionConfiguration.VariablesViewConfiguration;
            
            // Local function that combines both kinds of change registration into one sequence of
            // disposables.
            IEnumerable<IDisposable> ToggleVariableChanges() => RegisterAnalyzerOn().Concat(RegisterTablesLinkageOn(drawingDocument));

            // Enumerated once with ToList, so the list disposed in finally holds exactly the
            // trackers that were created. Enumerating again would not register them a second time.
            List<IDisposable> changeTrackers = ToggleVariableChanges().ToList();
            try
            {
                VariableInfoBaseDecorator decorator = _showVariablesManager.SelectVariable(
                    managerVariablesPresenter, _variableReferenceService, viewConfig, owner);
                
                // The program is marked for update after a selection and also after a cancel. Any
                // other exception skips this and goes straight to the finally block.
                _view.SetNeedUpdateProgram();
                
                return decorator;
            }
            catch (OperationCanceledException)
            {
                _view.SetNeedUpdateProgram();
                throw;
            }
            finally
            {
                changeTrackers.ForEach(item => item.Dispose());
            }
        }
        
        public VariableInfoBaseDecorator SelectVariableFromCurrentDocument(
            BaseVariableInfo currentVariableInfo, string textNullablePage, System.Windows.Forms.IWin32Window owner, ITablePagesFactory pagesFactory = null)
        {
            // Throws when there is no active view or when its document is not a DrawingDocument.
            if (!(_view.GetActiveView()?.Document is DrawingDocument currentDocument))
                throw new InvalidOperationException();
                        
            // documents collection в данном случае не нужно обновлять т.к. панели переменных не смотрят на эту коллекцию
            ITablePagesFactory pageFactory = pagesFactory ?? new DefaultTablePagesFactory(this, _projectSettingsModelRepo);

            // When no factory is supplied, a default one is built from this presenter and the
            // settings repository, and its pages are created for the active document.
            return SelectVariableFromTable(pageFactory.Create(currentDocument), currentVariableInfo, currentDocument, textNullablePage, owner);
        }

        /// <summary>
        /// Unlike the active-document variant, this one rejects a null current variable and works
        /// on a caller-supplied page set.
        /// </summary>
        public VariableInfoBaseDecorator SelectVariableFromProjectDocument(IEnumerable<IVariablesTablePage> pages,
            BaseVariableInfo currentVariableInfo, string textNullablePage, System.Windows.Forms.IWin32Window owner)
        {
            if(currentVariableInfo == null)
                throw new ArgumentNullException(nameof(currentVariableInfo));

            // Uses the first scheme document, and First throws if the project has none.
            DrawingDocument currentDocument = GetSchemeDocuments().First();

            return SelectVariableFromTable(pages, currentVariableInfo, currentDocument, textNullablePage, owner);
        }
        #endregion ISelectVariableService
        
        /// <summary>
        /// Queues a program update on the compile launcher, either at once or after a delay. The
        /// source is given to the launcher and its token to the callback, so a cancellation made
        /// through that source reaches the callback.
        /// </summary>
        internal async Task UpdateProgramWithDelayAsync(Func<CancellationToken, Task> callback, int timeout)
        {
            if(callback == null)
                throw new ArgumentNullException(nameof(callback));
            
            using (CancellationTokenSource compileCancelattion = new CancellationTokenSource())
            {
                CancellationToken cancellationToken = compileCancelattion.Token;

                // A timeout of 0 runs the callback directly. Any other value delegates the waiting
                // to _updatingProgramTaskManager.StartTaskWithDelay with that timeout.
                if(timeout == 0)
                {
                    await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => callback(cancellationToken), compileCancelattion).WithAggregatedExceptions();
                    
                    return;
                }

                await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => _updatingProgramTaskManager.StartTaskWithDelay(callback, timeout, cancellationToken), compileCancelattion).WithAggregatedExceptions();
            }
        }
        
        /// <summary>
        /// The variable page factory receives the column widths saved in the session's variables
        /// view configuration.
        /// </summary>
        public ApplicationLayer.SchemeEditor.IVariablePageFactory CreateVariablePageFactory(DrawingDocument drawingDocument)
        {
            return _showViewServices.GetVariablePageFactory(
                drawingDocument, _sessionConfiguration.VariablesViewConfiguration.PageWithColumnsWitdh);
        }
        
        /// <summary>
        /// Same as above, but for the project document taken from the view.
        /// </summary>
        public ApplicationLayer.SchemeEditor.IVariablePageFactory CreateVariablePageFactoryByProject()
        {
            return CreateVariablePageFactory(_view.GetProjectDocument());
        }

        /// <summary>
        /// Replaces the state object that both online-debug switches notify.
        /// </summary>
        public void ChangeMainFormState(MainFormStates.BaseMainFormState newState)
        {
            _mainFormState = newState;
        }

        /// <summary>
        /// Отладка вкл.
        /// </summary>
        public async Task EnableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            // Online debugging is refused for Ethernet connections. The user gets an information
            // message, and the method returns normally without touching the state or polling.
            if(_view.Device.ConnectionService is DomainLayer.Services.EthernetConnectionService)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(Properties.Resources.OnlineDebugNotEnableByEthernet, Brand.Current.AppTitle, MessageBoxButtons.OK, 
                    Owen.ExternalInterfaces.OwenSystemImages.Information, _view.Window);
                
                return;
            }
            
            if(debuggingSchemeView == null)
                throw new ArgumentNullException(nameof(debuggingSchemeView));

            // The form state is told before polling stops, so a failure below can reverse the
            // state through DisableOnlineDebugMode.
            _mainFormState.HandleEnableOnlineDebugMode(_view);            


            // This source's token is passed both to the service switch and to the attach loop
            // started below.
            CancellationTokenSource cancellation = new CancellationTokenSource();
            CompiledFunctionRepository compiledFunctionRepository = new CompiledFunctionRepository();
            
            StFunctionBuildingStartedEventHandler stFunctionBuildingEventHandler = new StFunctionBuildingStartedEventHandler(
                    _stFunctionRepository, compiledFunctionRepository);

            // регистрируемся на события во время компиляции
            using (DomainEvents.DomainEventRegistrationRemover registration =
                StartToAnalizeStFunctionComponents(stFunctionBuildingEventHandler, compiledFunctionRepository,
                DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(
                new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
                .Union(DomainEvents.RegisterAsyncHandler<DomainLayer.ContainersVer2.Events.CompilationCompletedEvent>(HandleCompilationCompletedEvent))))
            {
                // The memory-size, compilation-completed and ST-build handlers registered above
                // live only while the enable call runs, and are removed when the using block ends.
                try
                {
                    // отключаем опрос
                    await _pollDeviceService.StopPollingDevices().WithAggregatedExceptions();

                    // Switches the device into debug mode using the debug settings and the ST
                    // build handler, which records compiled functions into the local repository.
                    await _onlineDebuggingService.EnableOnlineDebugMode(
                        debuggingSchemeView, _debuggingSettings, stFunctionBuildingEventHandler, _view.Device, cancellation)
                        .WithAggregatedExceptions();

                    // Reached only after a successful switch, so the status panel never shows
                    // debugging as on for a failed attempt.
                    _statusPanelIndicatorsPresenter.ShowOnlineDebugEnabled();

                    // The device is polled until debugging is switched off; the switch itself returns now.
                    _ = StartSchemeToOnlineDebug(debuggingSchemeView, cancellation.Token);
                }
                catch (AggregateException ex)
                {
                    // Any failure first undoes the partial switch, which notifies the state and
                    // restarts polling.
                    DisableOnlineDebugMode(debuggingSchemeView);

                    // Flatten followed by GetBaseException gets the innermost exception, which the
                    // switch below checks by type.
                    Exception baseException = ex.Flatten().GetBaseException();
                    
                    switch(baseException)
                    {
                        // A debug command failure is reported as the program being disabled and is
                        // then swallowed, so the method returns normally.
                        case AQteck.OnlineDebugOpenHost.DebugCommandException _:
                            Owen.ExternalInterfaces.MessageBoxEx.Show(Properties.Resources.OnlineDebug_ProgramIsDisabled, Brand.Current.AppTitle, MessageBoxButtons.OK, 
                                Owen.ExternalInterfaces.OwenSystemImages.Error, _view.Window);
                            break;

                        // A cancellation is ignored without a message.
                        case System.OperationCanceledException _:
                            break;

                        // The message of the debugging exception is shown. It is then turned into
                        // an OperationCanceledException, so callers see a cancellation after the
                        // user has already been told.
                        case DomainLayer.OnlineDebugging.OnlineDebuggingException _:
                            Owen.ExternalInterfaces.MessageBoxEx.Show(baseException.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, 
                                Owen.ExternalInterfaces.OwenSystemImages.Exclamation, _view.Window);
                            throw new OperationCanceledException();

                        // Any other exception is shown in full with its stack text and then also
                        // surfaces as a cancellation.
                        default:
                            Owen.ExternalInterfaces.MessageBoxEx.Show(baseException.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, 
                                Owen.ExternalInterfaces.OwenSystemImages.Exclamation, _view.Window);
                            throw new OperationCanceledException();
                    }
                    
                }
                finally
                {
                    cancellation.Dispose();
                }
            }            
        }

        /// <summary>
        /// Отладка выкл.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public void DisableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            if(debuggingSchemeView == null)
                throw new ArgumentNullException(nameof(debuggingSchemeView));
            
            // The service leaves debug mode first, then the form state is restored, and only then
            // does polling start again.
            _onlineDebuggingService.DisableOnlineDebugMode(debuggingSchemeView);

            // Polling restarts without being awaited. Only a faulted start is reported, and it is
            // written as text to the view's error message.
            _mainFormState.HandleDisableOnlineDebugMode(_view);

            // запускаем опрос
            _pollDeviceService.StartPollingDevices(null)
                .ContinueWith(t => { _view.SetErrorMessage(t.Exception.ToString()); }, TaskContinuationOptions.OnlyOnFaulted);
        }
        
        /// <summary>
        /// Removes the tab from the document manager with events suspended, so no activation or
        /// close events fire for the removal.
        /// </summary>
        public void HideDocumentTab(Nevron.UI.WinForm.Controls.NUIDocument tab)
        {
            // скроем навсегда вкладку
            NDocumentManager documentManager = _view.DockManager.DocumentManager;
            
            documentManager.SuspendEvents();
            
            documentManager.RemoveDocument(tab);
            
            documentManager.ResumeEvents();
        } // end method

        public void ShowDocumentTab(Nevron.UI.WinForm.Controls.NUIDocument tab)
        {
            // покажем вкладку
            NDocumentManager documentManager = _view.DockManager.DocumentManager;
            
            // A tab that is already shown is left alone, which avoids adding it twice and keeps
            // the active document.
            if(System.Array.IndexOf(documentManager.Documents, tab) >= 0)
                return;
            
            
            documentManager.SuspendEvents();
            // The active document is saved before the add and put back afterwards, so showing a
            // tab does not move the focus to it.
            NUIDocument activeDocument = documentManager.ActiveDocument;
            
            // Order is important here
            documentManager.AddDocument(tab);
            documentManager.ActiveDocument = activeDocument;
            
            documentManager.ResumeEvents();
        } // end method
        
        /// <summary>
        /// Attaches the scheme view to the program being debugged. The four device-event handlers
        /// stay registered only until the attach task ends. Cancellation is silent and any other
        /// error is shown.
        /// </summary>
        private async Task StartOnlineDebug(IOnlineDebuggingSchemeView debuggingSchemeView, CancellationToken token)
        {
            using(DomainEvents.DomainEventRegistrationRemover eventRegistrations =
                DomainEvents.RegisterHandler<DomainLayer.OnlineDebugging.Events.ProgramWasDisabledEvent>(OnProgramIsDisabled)
                .Union(DomainEvents.RegisterHandler<DomainLayer.OnlineDebugging.Events.DeviceNotAnsweredEvent>(OnDeviceNotAnswered))
                .Union(DomainEvents.RegisterHandler<DomainLayer.OnlineDebugging.Events.DeviceWasRestartedEvent>(OnDeviceWasRestarted))
                .Union(DomainEvents.RegisterHandler<DomainLayer.OnlineDebugging.Events.DeviceDataNotReadyEvent>(OnDeviceDataNotReady)))
            {           
                try
                {
                    await debuggingSchemeView.AttachToDebugProgram(token).WithAggregatedExceptions();
                }
                catch (AggregateException ex)
                {
                    if (!(ex.Flatten().GetBaseException() is OperationCanceledException))
                        Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Flatten().GetBaseException().ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, 
                            Owen.ExternalInterfaces.OwenSystemImages.Error, _view.Window);
                }
            }
        }

        /// <summary>
        /// Reports a generic failure and switches debugging off for the view carried by the event.
        /// </summary>
        private void OnDeviceDataNotReady(DomainLayer.OnlineDebugging.Events.DeviceDataNotReadyEvent ev)
        {
            Owen.ExternalInterfaces.MessageBoxEx.Show(Properties.Resources.OnlineDebug_SomethingWentWrong, Brand.Current.AppTitle, 
                MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Error, _view.Window);
            
            DisableOnlineDebugMode(ev.DebuggingSchemeView);            
        }

        /// <summary>
        /// A device restart ends the debug session for the view carried by the event.
        /// </summary>
        private void OnDeviceWasRestarted(DomainLayer.OnlineDebugging.Events.DeviceWasRestartedEvent deviceWasRestartedEvent)
        {
            Owen.ExternalInterfaces.MessageBoxEx.Show(Properties.Resources.OnlineDebug_DeviceWasRestarted, Brand.Current.AppTitle, 
                MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Error, _view.Window);
            
            DisableOnlineDebugMode(deviceWasRestartedEvent.DebuggingSchemeView);
        }

        /// <summary>
        /// Event handler, hence async void. A failure that is not handled here is not returned to
        /// the code that raised the event.
        /// </summary>
        private async void OnDeviceNotAnswered(DomainLayer.OnlineDebugging.Events.DeviceNotAnsweredEvent deviceNotAnsweredEvent)
        {
            IOnlineDebuggingSchemeView schemeView = deviceNotAnsweredEvent.DebuggingSchemeView;
            // Debug mode is turned off before the dialog opens, so a retry with Yes starts again
            // from the disabled state. Polling, which that starts again, waits while the dialog asks
            // the device itself.
            DisableOnlineDebugMode(schemeView);
            // Stops the polling that DisableOnlineDebugMode has just restarted.
            await _pollDeviceService.StopPollingDevices();

            // The dialog's presenter receives DiscoveryDevice as its probe and this source for
            // cancelling it. Both are disposed when the dialog closes.
            using(CancellationTokenSource cancellation = new CancellationTokenSource())
            using(ProgramRelayFBD.PresentationLayer.DeviceNotAnsweredView dlg = new ProgramRelayFBD.PresentationLayer.DeviceNotAnsweredView(
                new ApplicationLayer.OnlineDebugging.DeviceNotAnsweredPresenter(DiscoveryDevice, cancellation)))
            {
                DialogResult result = dlg.ShowDialog(_view.Window);
                switch(result)
                {
                    // Yes retries the full enable. Its cancellation, including the one thrown
                    // after a reported error, is absorbed by Handle, while any other exception is
                    // rethrown in a new AggregateException.
                    case DialogResult.Yes:
                        try
                        {
                            await EnableOnlineDebugMode(schemeView).WithAggregatedExceptions();
                        }
                        catch(AggregateException ex)
                        {
                            ex.Flatten().Handle(item => item is OperationCanceledException);
                        }
                        break;

                    // No tells the user how to continue and restarts polling without awaiting it.
                    case DialogResult.No:
                        Owen.ExternalInterfaces.MessageBoxEx.Show(Properties.Resources.OnlineDebug_DeviceNotAnsweredStepTwo, Brand.Current.AppTitle, MessageBoxButtons.OK, 
                            Owen.ExternalInterfaces.OwenSystemImages.Exclamation, _view.Window);
                        _ = _pollDeviceService.StartPollingDevices(null);
                        
                        break;
                }
            }
        }

        /// <summary>
        /// Used as the dialog's device probe, returning the result of opening and testing the
        /// device connection with the given token.
        /// </summary>
        private Task<bool> DiscoveryDevice(CancellationToken token)
        {
            // A device counts as found when it answers again.
            return _view.Device.OpenAndTestConnectionAsync(token);
        }

        /// <summary>
        /// Shows the program-disabled message and leaves debug mode for the view carried by the
        /// event.
        /// </summary>
        private void OnProgramIsDisabled(DomainLayer.OnlineDebugging.Events.ProgramWasDisabledEvent e)
        {
            Owen.ExternalInterfaces.MessageBoxEx.Show(Properties.Resources.OnlineDebug_ProgramIsDisabled, Brand.Current.AppTitle, MessageBoxButtons.OK, 
                Owen.ExternalInterfaces.OwenSystemImages.Error, _view.Window);
            
            DisableOnlineDebugMode(e.DebuggingSchemeView);
        }

        /// <summary>
        /// Toggles the watch panel, but only while the active view is a DrawingView whose
        /// simulation service is present and enabled. In every other case it throws. Listeners
        /// learn of the new value through FireWatchPanelVisibleChanged.
        /// </summary>
        private void OnWatchPanelCommandClick(object sender, CommandEventArgs commandEventArgs)
        {
            if (!(_view.GetActiveView() is DrawingView currentView))
                throw new InvalidOperationException();
            
            object service = (_view.GetActiveView() as Nevron.Dom.INServiceProvider)?.GetServiceOfType(typeof(ApplicationLayer.SchemeEditor.DrawingSimulationService));
            if (service is not ApplicationLayer.SchemeEditor.DrawingSimulationService simulationService || !simulationService.Enabled)
                throw new InvalidOperationException();
            
            _watchPanelVisible = !_watchPanelVisible;
            FireWatchPanelVisibleChanged();
        }

        /// <summary>
        /// Builds a Modbus serial transport from the device's serial port and device address.
        /// </summary>
        private AQteck.OnlineDebugOpenHost.IDebuggingTransport CreateDebuggingTransport()
        {
            return new ModbusSerialPort(_view.Device.SerialPort, _view.Device.AddressDevice);
        }

        /// <summary>
        /// Runs the attach loop started by EnableOnlineDebugMode without being awaited. It
        /// therefore catches the exceptions itself, and after cancellation it stays silent.
        /// </summary>
        private async Task StartSchemeToOnlineDebug(IOnlineDebuggingSchemeView schemeView, CancellationToken token)
        {
            try
            {
                // If the token is already cancelled, the attach step is never started.
                token.ThrowIfCancellationRequested();

                await StartOnlineDebug(schemeView, token).WithAggregatedExceptions();
            }
            catch(OperationCanceledException)
            {}
            catch(AggregateException ex)
            {
                // Errors that arrive once cancellation has been requested come from shutting down,
                // so they are dropped.
                if (token.IsCancellationRequested)
                    return;
                
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Flatten().GetBaseException().ToString(), Brand.Current.AppTitle, 
                    MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Exclamation, _view.Window);
            }
        }
        
        
        #region ICommandsProvider

        /// <summary>
        /// The null check and the missing-history check throw inside the try, so both reach the
        /// user through ShowErrorMessageWithDetails. Every view is refreshed only when the document
        /// is a Nevron diagram document.
        /// </summary>
        public void DoUndo(Owen.ExternalInterfaces.Interfaces.IDocument document)
        {
            try
            {
                if(document == null)
                    throw new ArgumentNullException(nameof(document));

                IHistoryService historyService = document.GetHistoryService() ?? throw new InvalidOperationException();

                historyService.Undo();

                (document as Nevron.Diagram.NDocument)?.SmartRefreshAllViews();
            }
            catch(Exception ex)
            {
                ShowErrorMessageWithDetails(ex);
            }
        }

        /// <summary>
        /// Mirrors DoUndo, with the same error path and the same refresh for diagram documents.
        /// </summary>
        public void DoRedo(Owen.ExternalInterfaces.Interfaces.IDocument document)
        {
            try
            {
                if(document == null)
                    throw new ArgumentNullException(nameof(document));

                IHistoryService historyService = document.GetHistoryService() ?? throw new InvalidOperationException();
                historyService.Redo();

                (document as Nevron.Diagram.NDocument)?.SmartRefreshAllViews();
            }
            catch(Exception ex)
            {
                ShowErrorMessageWithDetails(ex);
            }
        }
        
        #endregion ICommandsProvider


        /// <summary>
        /// Deploys the device target while this presenter temporarily handles
        /// DeviceTargetWasDeployedEvent. It then clears macro templates and builds the project for
        /// the device. Finally it subscribes to modifications, sets up the screens and runs the
        /// device options command.
        /// </summary>
        public ProgramRelayFBD.DomainLayer.Project.OpenedOrCreatedProject CreateNewProject(Owen.ProgrammableRelay.DeviceDescription deviceDescription)
        {
            using (DomainEvents.RegisterHandler<DomainLayer.Project.DeviceTargetWasDeployedEvent>(Handle))
            {
                _deployMainDeviceTarget.DeployByDevValue(deviceDescription.Dev);
            }


            RemoveAllMacroTemplates();

            var createdProject = new CreateNewProjectService(_projectSettingsModelRepo, _descriptionItemRepository, _containerTemplateRepository)
                .CreateByDeviceDescription(deviceDescription, new DomainLayer.Services.DefaultUpdateProgramService(_view), this,
                this, this, _importComponentToProjectService);
            
            // Подписываемся на измененный проект после CreateNewProjectService.CreateByDeviceDescription,
            // т.к. CreateByDeviceDescription автоматически сохраняет проект
            createdProject.ProjectModifiedEventRegistered = DomainEvents.RegisterHandler<Owen.ExternalInterfaces.DomainEvents.ProjectModifiedEvent>(_ => SetModifiedProject());
            
            // Skipped when no visualization module is loaded. The flag is true only when the
            // device's home page is the first screen.
            VisualizationModule?.InitializeScreensManager(GetHomePage(deviceDescription) == HomePage.FirstScreen);
            DeviceOptionsCreateCommand.Execute();
            
            return createdProject;
        }

        public DomainLayer.IDeviceTarget GetDeviceTarget(string devParameterValue)
        {
            return _deviceTargetRepo.GetByDevValue(devParameterValue);
        }
        
        public DomainLayer.IDeviceTarget GetMacroTarget()
        {
            return _deviceTargetRepo.GetMacroTarget();
        }

        public bool DeviceGroupContainsMultipleDevices(string deviceGroup)
        {
            // Enumerates the whole group and reports true for two or more targets, so a group with
            // one target or none gives false.
            return _deviceTargetRepo.GetByGroupName(deviceGroup).Count() >= 2;
        }
    }
}
