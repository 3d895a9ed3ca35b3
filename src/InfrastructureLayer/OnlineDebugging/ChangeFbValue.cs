/*
 * Shows the modal dialog for editing a function block value over a given parent window and returns
 * the dialog result; the view is disposed as soon as the dialog closes.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.PresentationLayer.Views.OnlineDebugging;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
    public sealed class ChangeFbValue : IChangeFbValueService
    {
        public DialogResult ShowView(FbValueViewModel viewModel, IWin32Window parent)
        {
            // A null parent throws before any view is created.
            if (parent == null) throw new ArgumentNullException(nameof(parent));

            using (var view = new ChangeFbValueView(viewModel))
            {
                return view.ShowDialog(parent);
            }
        }
    }
}
