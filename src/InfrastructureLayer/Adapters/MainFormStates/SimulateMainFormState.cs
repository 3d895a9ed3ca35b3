/*
 * Simulation state of the main form, shared as a single instance. Its HandleSwitchModeSimulator
 * leaves simulation; DefaultMainFormState also calls it to undo a failed entry, and ResetState
 * uses it too. Leaving removes the time panel, hides the simulator toolbar, unlocks tabs and
 * re-enables non-drawing views. Each drawing view with simulation on is switched back, and the
 * presenter returns to the default state. The watch panel's visibility is saved to the
 * configuration so the next entry can restore it.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;
using ProgramRelayFBD.PresentationLayer;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates
{
    internal sealed class SimulateMainFormState : BaseMainFormState
    {
        public static BaseMainFormState Instance { get; } = new SimulateMainFormState();

        private SimulateMainFormState() { }

        internal override async Task HandleSwitchModeSimulator(Form1 form)
        {
            var panelTime = form.PanelTimeSimulator;
            var mainPresenter = form.Presenter;
            if (form.stripTableLayoutPanel.Controls.IndexOf(panelTime) >= 0)
            {
                form.stripTableLayoutPanel.Controls.Remove(panelTime);
            }

            form.GetToolbarByName("toolbarSimulator")?.Hide();
            form.ShowAllTabsAsUnlocked();
            foreach (var nDocument in form.DockManager.DocumentManager.Documents)
            {
                if (!(nDocument.Client is IViewPanel panel)) continue;
                var mainView = panel.GetMainView();
                if (!(mainView is DrawingView view))
                {
                    mainView.Enabled = true;
                    continue;
                }

                var drawingSimulationService = (DrawingSimulationService) view.GetServiceOfType(typeof(DrawingSimulationService))
                                               ?? throw new InvalidOperationException();
                // Only views with simulation on are switched back, so views that a failed or
                // partial entry never reached are left alone.
                if (drawingSimulationService.Enabled)
                {
                    await HandleDrawingViewSwitchSimulateMode(view, form).WithAggregatedExceptions();;
                    DisableDuplicateViewSimulationMode(form.GetDuplicateView(nDocument));
                }
            }

            form.SetNeedUpdateProgramImmediately();

            // The visibility is saved before the panel is hidden, so hiding it here keeps the
            // user's choice for the next simulation.
            ConfigApplication.Instance.WatchPanelVisible = mainPresenter.WatchPanelVisible;
            mainPresenter.WatchPanelVisible = false;
            mainPresenter.ChangeMainFormState(DefaultMainFormState.Instance);
            mainPresenter.VariablesPanelPresenter.ChangeContextMenuToolState(EditVariableListContextMenuToolState.Instance);
            form.SelectElement(form.GetActiveView() as ISelectableElement);

            SetLibraryBrowserEnabled(true, form);

            form.StatusPanelPort.DisableClickable = false;
            form.StatusPanelNameDevice.DisableClickable = false;
        }

        /// <summary>
        /// While simulating, a change of active view keeps the library browser disabled.
        /// </summary>
        internal override void OnActiveViewChanged(IFormView formView)
        {
            SetLibraryBrowserEnabled(false, formView as Form1);
        }

        /// <summary>
        /// Restarts the warning service stopped on entry, cancels any running compilation, then
        /// turns the simulator off.
        /// </summary>
        private static async Task HandleDrawingViewSwitchSimulateMode(DrawingView view, Form1 form)
        {
            // запускаем таймер проверки циклов
            var findService = ((Nevron.Diagram.NDocument) view.Document).GetServiceOfType(typeof(WarningElementService)) as WarningElementService;
            findService?.Start();
            await form.Presenter.CancelCompilationTask();
            view.DisableModeSimulator();
        }

        internal override Task ResetState(Form1 form)
        {
            return HandleSwitchModeSimulator(form);
        }

        /// <summary>
        /// A duplicate view must exist, or ArgumentNullException is thrown; its editing tools and
        /// edit context menu are restored.
        /// </summary>
        private static void DisableDuplicateViewSimulationMode(DrawingView view)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            view.EnableCanvasTools();
            view.SetContextMenuState(EditContextMenuToolState.Instance);
        }
    }
}
