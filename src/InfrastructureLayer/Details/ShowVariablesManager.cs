/*
 * Opens the variables manager as a modal dialog, sized from the stored view configuration, either
 * to browse variables or to pick one. When the dialog closes, even by exception, the form's final
 * size and every page's non-null current configuration are written back to the configuration view
 * model. The form is then disposed.
 */
using System;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.PresentationLayer;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class ShowVariablesManager : IShowVariablesManager
    {
        #region IShowVariablesManager

        public void Show(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner)
        {
            var varMan = new VariablesManagerForm(presenter, configVariablesViewModel.ViewWidth, configVariablesViewModel.ViewHeight);
            try
            {
                // The dialog result is ignored here. Only the saved size and page settings matter
                // afterwards.
                varMan.ShowDialog(owner);
            }
            finally
            {
                // Pages that return a null configuration are skipped, so only real settings are
                // stored.
                configVariablesViewModel.UpdateConfigs(varMan.Width, varMan.Height, presenter.Pages.Select(p => p.GetCurrentPageConfig()).Where(c => c is not null));
                varMan.Dispose();
            }
        }

        public VariableInfoBaseDecorator SelectVariable(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner)
        {
            var varMan = new VariablesManagerForm(presenter, configVariablesViewModel.ViewWidth, configVariablesViewModel.ViewHeight);
            try
            {
                // Any result other than OK, such as closing the window, becomes
                // OperationCanceledException. The finally block still saves the configuration.
                if (varMan.ShowDialog(owner) != DialogResult.OK)
                    throw new OperationCanceledException();

                // The selected page is cast to IVariablesTablePage, and the cast throws if the
                // page is any other type.
                return ((IVariablesTablePage)varMan.SelectedPage).SelectedVariableDecorator;
            }
            finally
            {
                configVariablesViewModel.UpdateConfigs(varMan.Width, varMan.Height, presenter.Pages.Select(p => p.GetCurrentPageConfig()).Where(c => c is not null));
                varMan.Dispose();
            }
        }

        #endregion
    }
}
