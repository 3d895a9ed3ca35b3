/*
 * Shows a modal SaveMacroForm over the owner. It returns the entered macro name when the dialog
 * closes with OK and null for any other result, and it always disposes the form.
 */
#region Using Directives

using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Views;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class EnterNewMacroNameService : IEnterNewMacroNameService
    {
        #region Methods

        public string? Enter(IWin32Window owner)
        {
            using(var form = new SaveMacroForm())
            {
                return form.ShowDialog(owner) == DialogResult.OK ? form.MacroName : null;
            }
        }
        #endregion
    }
}
