/*
 * Watch list view model with a variable source list, a way to add entries, and a test for
 * descriptor cells.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Presenters
{
    interface IVariablesWatchViewModel
    {
        SourceList<VariableViewModel> SourceVariables { get; }
        void AddNewVariableViewModel();

        bool IsVariableDescriptorCell(System.Windows.Forms.DataGridViewCell cell);
    }

}
