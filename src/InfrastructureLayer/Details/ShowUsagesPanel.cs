/*
 * Shows a usages panel for a presenter in the main view's docking manager. It reuses the panel
 * keyed "Usages" when one exists and creates it otherwise. A reused panel hands the new presenter
 * to its UsagesPanelView. A new panel gets a fresh view and is shown auto-hidden at the bottom.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views;
using Nevron.UI.WinForm.Docking;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowUsagesPanel : IShowUsagesPanel
{
    #region IShowUsagesPanel Members

    public void Show(IUsagesPanelPresenter presenter, IFormView mainView)
    {
        // The "Usages" key set below when creating the panel is what lets later calls find it
        // here. The lookup throws if the panel holds no UsagesPanelView, and SingleOrDefault
        // throws if it holds several.
        if (mainView.DockManager.GetPanelByKey("Usages") is NDockingPanel { } usagesPanel)
        {
            (usagesPanel.Controls.OfType<UsagesPanelView>().SingleOrDefault() ??
             throw new InvalidOperationException()).Presenter = presenter;
            // Floating panels are activated and auto-hidden ones are shown again at the bottom.
            // Other dock states are left unchanged.
            switch (usagesPanel.DockState)
            {
                case DockState.Floating:
                    usagesPanel.Activate();
                    break;
                case DockState.AutoHide:
                    mainView.Presenter.MainFrameFacade.ShowDockPanelAsAutoHide(usagesPanel, DockStyle.Bottom);
                    break;
            }
        }
        else
        {
            NDockingPanel panel = new()
            {
                Key = "Usages",
                Visible = false
            };
            UsagesPanelView panelView = new()
            {
                Presenter = presenter,
                Dock = DockStyle.Fill
            };
            mainView.Presenter.MainFrameFacade.SetContent(panel, panelView);
            mainView.Presenter.MainFrameFacade.ShowDockPanelAsAutoHide(panel, DockStyle.Bottom);
            // Lets the view react when the panel is closed.
            panel.Closed += (_, _) => panelView.OnClosed();
        }
    }

    #endregion
}
