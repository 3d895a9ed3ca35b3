/*
 * Online debugging state of the main form, created per session with the tab snapshot taken on
 * entry. Leaving debugging first restores the hidden tabs and the duplicate view from that
 * snapshot. It then returns to the shared default state, restores the editable variable context
 * menu, reselects the active view and unlocks every tab.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.PresentationLayer;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates
{
    internal sealed class OnlineDebuggingMainFormState : BaseMainFormState
    {
        private readonly DockManagerTabSnapshot _dockManagerSnapshot;

        public OnlineDebuggingMainFormState(DockManagerTabSnapshot dockManagerSnapshot)
        {
            _dockManagerSnapshot = dockManagerSnapshot;
        }

        internal override void HandleDisableOnlineDebugMode(IFormView form)
        {
            _dockManagerSnapshot.RestoreTabs(form);
            _dockManagerSnapshot.RestoreDuplicateView(form);
            
            form.Presenter.ChangeMainFormState(DefaultMainFormState.Instance);
            form.Presenter.VariablesPanelPresenter.ChangeContextMenuToolState(EditVariableListContextMenuToolState.Instance);
            form.SelectElement(form.GetActiveView() as ISelectableElement);

            form.ShowAllTabsAsUnlocked();
        }
    }
}
