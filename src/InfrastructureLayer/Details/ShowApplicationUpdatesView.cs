/*
 * Shows the update check dialog modally over the owner, with a view model built from the main
 * form's presenter. After the dialog returns, it closes the main form if the view model reports
 * that the application must close.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Views;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    internal class ShowApplicationUpdatesView : IShowApplicationUpdatesView
    {
        #region Fields

        private readonly Form1 _mainForm;

        #endregion

        #region Constructors

        public ShowApplicationUpdatesView(Form1 mainForm)
        {
            _mainForm = mainForm;
        }

        #endregion

        #region Methods

        public void Show(IWin32Window owner)
        {
            // A null owner is rejected before any view model or form is created.
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));


            var viewModel = new CheckUpdatesViewModel(_mainForm.Presenter);

            using (var form = new CheckUpdatesView(viewModel))
            {
                form.ShowDialog(owner);
                if (viewModel.IsNeedCloseApplication)
                {
                    // The main form is closed while the dialog still exists; the dialog is
                    // disposed only after Close returns.
                    _mainForm.Close();
                }
            }
        }

        #endregion
    }
}
