/*
 * Shows the usages panel for a presenter inside the main view.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel
{
    public interface IShowUsagesPanel
    {
        void Show(IUsagesPanelPresenter presenter, IFormView mainView);
    }
}
