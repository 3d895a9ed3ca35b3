/*
 * Default editing state of the main form, shared as a single instance. From here the form can
 * enter simulation: the presenter switches to SimulateMainFormState and the simulator is enabled
 * on each drawing document. It can also enter online debugging, which hides every tab but the
 * project tab and gives a snapshot of them to a new OnlineDebuggingMainFormState. During
 * simulation entry, a temporary handler checks each compilation against the device's allowed
 * master request count. A document that fails to switch sends the form back through
 * SimulateMainFormState to leave simulation.
 */
using AQteck.MessageBox;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates
{
    internal sealed class DefaultMainFormState : BaseMainFormState
    {
        public static BaseMainFormState Instance { get; } = new DefaultMainFormState();

        private DefaultMainFormState() { }

        /// <summary>
        /// Returning to editing makes the library browser usable again and marks the program as
        /// needing an update.
        /// </summary>
        internal override void OnActiveViewChanged(IFormView form)
        {
            SetLibraryBrowserEnabled(true, form as Form1);
            form.SetNeedUpdateProgram();
        }

        internal override async Task HandleSwitchModeSimulator(Form1 form)
        {
            var presenter = form.Presenter;
            var panelTimeSimulator = form.PanelTimeSimulator;
            
            form.SelectElement(presenter.GetDebugSettungsViewModel());
            // The state switches to simulation before any document is processed, so a failure
            // below is undone by the simulation state's own toggle, reached through
            // HandleSwitchNotSimulateMode.
            form.Presenter.ChangeMainFormState(SimulateMainFormState.Instance);
            form.ResetStatusMessage();
            
            // Restores the watch panel visibility that SimulateMainFormState saved to the
            // configuration when simulation was last left.
            presenter.WatchPanelVisible = ConfigApplication.Instance.WatchPanelVisible;
            // The simulate menu stays disabled while documents switch and is re-enabled in the
            // finally block, even after an error or an early return.
            form.DisableSimulateModeMenu();

            form.GetToolbarByName("toolbarSimulator")?.Show();
            
            presenter.VariablesPanelPresenter.ChangeContextMenuToolState(EmptyVariableListContextMenuToolState.Instance);

            // While registered, this handler checks every completed compilation against the
            // device's master request limit; the returned remover unregisters it in the finally
            // block.
            var remover = DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(ev =>
            {
                CheckMasterRequestCount(ev.Variables, presenter.GetDeviceDescription());
                return Task.FromResult(false);
            });

            try
            {
                foreach (var nDocument in form.DockManager.DocumentManager.Documents)
                {
                    form.ShowTabAsLocked(nDocument);
                    if (!(nDocument.Client is IViewPanel panel)) continue;

                    var mainView = panel.GetMainView();
                    // Views other than DrawingView cannot simulate, so they are simply disabled
                    // until simulation ends.
                    if (!(mainView is DrawingView view))
                    {
                        mainView.Enabled = false;
                        continue;
                    }

                    // A drawing view without a DrawingSimulationService throws
                    // InvalidOperationException.
                    var simulationService = (DrawingSimulationService)view.GetServiceOfType(typeof(DrawingSimulationService))
                                            ?? throw new InvalidOperationException();
                    var isActiveDocument = nDocument == form.DockManager.DocumentManager.ActiveDocument;

                    try
                    {
                        await HandleSwitchDrawingViewSimulateMode(nDocument, view, simulationService, form)
                            .WithAggregatedExceptions();
                        form.SelectElement(presenter.GetDebugSettungsViewModel());
                    }
                    catch (AggregateException e)
                    {
                        // The innermost exception picks the reaction. A missing key file or a
                        // compiler error goes to the status area; anything else goes to a message
                        // box with its full text. Each of these rolls simulation back and skips
                        // the remaining documents. A null result leaves the switch, and the
                        // document is treated as switched.
                        switch (e.Flatten().GetBaseInnerException())
                        {
                            case KeyFileNotFoundException keyException:
                                form.SetErrorMessage(keyException.Message);
                                await HandleSwitchNotSimulateMode(nDocument, form)
                                    .WithAggregatedExceptions();
                                return;
                            case CompilerException ex:
                                // Only the Error and Warning classes set a message; any other
                                // class rolls back without one.
                                switch (ex.ErrorClass)
                                {
                                    case Owen.Compiling.ClassError.Error:
                                        form.SetErrorMessage(ex.Message);
                                        break;
                                    case Owen.Compiling.ClassError.Warning:
                                        form.SetExclamationMessage(ex.Message);
                                        break;
                                }

                                await HandleSwitchNotSimulateMode(nDocument, form)
                                    .WithAggregatedExceptions();
                                return;
                            case null:
                                break;
                            default:
                                var @base = e.Flatten().GetBaseInnerException();
                                MessageBoxEx.Show(
                                    @base.ToString(), 
                                    Brand.Current.AppTitle, 
                                    owner: form, 
                                    icon: OwenSystemImages.Error);
                                await HandleSwitchNotSimulateMode(nDocument, form)
                                    .WithAggregatedExceptions();
                                return;
                        }
                    }

                    // The simulated clock is shown for the active document only; the port and
                    // device name panels stop responding to clicks, and the library browser is
                    // disabled.
                    if (isActiveDocument)
                    {
                        var timeSimulator = simulationService.CurrentTime;
                        // The format receives the simulated time as days, hours, minutes, seconds
                        // and milliseconds, using the invariant culture.
                        panelTimeSimulator.Text = String.Format(CultureInfo.InvariantCulture, Resources.String202,
                            timeSimulator.Days, timeSimulator.Hours, timeSimulator.Minutes,
                            timeSimulator.Seconds, timeSimulator.Milliseconds);
                        form.ShowStatusPanel(panelTimeSimulator);
                        form.StatusPanelPort.DisableClickable = true;
                        form.StatusPanelNameDevice.DisableClickable = true;

                        SetLibraryBrowserEnabled(false, form);
                    }
                }
            }
            finally
            {
                form.EnableSimulateModeMenu();

                remover.Dispose();
            }
        }

        /// <summary>
        /// Rolls back a failed switch. After the warning box, the simulation state's toggle turns
        /// simulation off where it is on and returns to the default state. The failing document is
        /// then made active.
        /// </summary>
        private static async Task HandleSwitchNotSimulateMode(NUIDocument nDocument, Form1 form)
        {
            MessageBoxEx.Show(Resources.ShouldFixCriticalErrors, Brand.Current.AppTitle, owner: form.Window, icon: OwenSystemImages.Exclamation);
            await SimulateMainFormState.Instance.HandleSwitchModeSimulator(form)
                .WithAggregatedExceptions();
            form.DockManager.DocumentManager.ActiveDocument = nDocument;
        }

        internal override void HandleEnableOnlineDebugMode(IFormView form)
        {
            var presenter = form.Presenter;
            var documentManagerService = form.DockManager.DocumentManager;
            // Single needs exactly one tab whose drawing document satisfies the project document
            // specification. GetDrawingDocument throws for any tab that is not a view panel, so
            // every open tab must be one.
            var mainTab = documentManagerService.Documents
                .Single(item => ProjectDocumentTypeSpecification.Instance.IsSatisfied(GetDrawingDocument(item).GetType()));
            var anotherTabs = documentManagerService.Documents.Except(new[] { mainTab }).ToList();
            
            var containerScheme = (ContainerScheme)mainTab.Client;
            form.SelectElement(presenter.GetDebugSettungsViewModel());
            // The snapshot holds the other tabs, the active document and the scheme's own
            // snapshot; OnlineDebuggingMainFormState restores them when debugging ends.
            presenter.ChangeMainFormState(new OnlineDebuggingMainFormState(new DockManagerTabSnapshot(
                anotherTabs,
                documentManagerService.ActiveDocument,
                containerScheme.CreateSnapshot())));
            presenter.VariablesPanelPresenter.ChangeContextMenuToolState(EmptyVariableListContextMenuToolState.Instance);

            if (documentManagerService.ActiveDocument != mainTab)
            {
                documentManagerService.ActiveDocument = mainTab;
            }

            foreach (var tab in anotherTabs)
            {
                if (tab.Client is IViewPanel panel)
                {
                    panel.GetAllViews().OfType<NView>()
                        .ToList().ForEach(item =>
                        {
                            item.Selection.DeselectAll();
                        });
                }

                presenter.HideDocumentTab(tab);
            }
            
            // The duplicate view is hidden and cannot be reopened while debugging.
            containerScheme.CanShowDuplicateView = false;
            containerScheme.HideDuplicateView();

            form.ShowTabAsLocked(mainTab);
        }

        /// <summary>
        /// Counts master requests for remote network variables whose model is a
        /// RemoteVariableModel. If the device's allowed count is exceeded, a handler registered
        /// only for the Calculate call throws a CompilerException of class Error, built from an
        /// HTML resource text.
        /// </summary>
        private static void CheckMasterRequestCount(IEnumerable<BaseVariableInfo> variableInfos, DeviceDescription deviceDescription)
        {
            var service= new CalculateRequestCountService(deviceDescription);
            using (DomainEvents.RegisterHandler<AllowedRequestCountWasExceededEvent>(_ =>
                   {
                       throw new CompilerException(
                           Resources.Master_AllowedRequestCountWasExceeded.FromHtml(),
                           Owen.Compiling.ClassError.Error);
                   }))
            {
                service.Calculate(variableInfos.OfType<RemoteNetworkVariableInfo>()
                    .Select(item => item.VariableModel).OfType<RemoteVariableModel>());
            }
        }

        private static Owen.ExternalInterfaces.Interfaces.IDocument GetDrawingDocument(NUIDocument tab)
        {
            if (!(tab.Client is IViewPanel panel))
            {
                throw new InvalidOperationException();
            }

            return panel.GetMainView().Document;
        }

        /// <summary>
        /// Enables simulation on one drawing view. The warning service is stopped even when
        /// simulation is already on. Any running compilation is cancelled before the simulator
        /// starts. The cycle time comes from the cycle combo box, with problems shown as popups,
        /// and the duplicate view is switched last.
        /// </summary>
        private static async Task HandleSwitchDrawingViewSimulateMode(NUIDocument nDocument, DrawingView view, DrawingSimulationService simulatorService, Form1 form)
        {
            // останавливаем проверку циклических зависимостей
            var findService = ((NDocument)view.Document).GetServiceOfType(typeof(WarningElementService)) as WarningElementService;
            findService?.Stop();
            if (simulatorService.Enabled)
            {
                // если режим симуляции включен - не делаем ничего
                return;
            }
            
            await form.Presenter.CancelCompilationTask();
            await view.EnableModeSimulatorAsync(form).WithAggregatedExceptions();

            form.Presenter.SetTimeCycle(form.comboCycleMs.ControlText, simulatorService, message =>
            {
                form.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle, message), true, OwenSystemImages.Exclamation);
            });
            
            // включение режима симуляции в дубликате вида
            EnableDuplicateViewSimulationMode(form.GetDuplicateView(nDocument));
        }

        /// <summary>
        /// A duplicate view must exist, or ArgumentNullException is thrown; its canvas tools and
        /// selection are cleared, and the simulation context menu is set.
        /// </summary>
        private static void EnableDuplicateViewSimulationMode(DrawingView view)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            view.DisableCanvasTools();
            view.Selection.DeselectAll();
            view.SetContextMenuState(SimulateContextMenuState.Instance);
        }
    }
}
