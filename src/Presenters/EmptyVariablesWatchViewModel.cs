using System.Windows.Forms;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Watch list of a view that has no simulator: it stays empty.
    /// </summary>
    internal sealed class EmptyVariablesWatchViewModel : IVariablesWatchViewModel
    {
        public static EmptyVariablesWatchViewModel Instance { get; } = new EmptyVariablesWatchViewModel();

        private EmptyVariablesWatchViewModel()
        {
        }

        public SourceList<VariableViewModel> SourceVariables { get; } = new SourceList<VariableViewModel>();

        public void AddNewVariableViewModel()
        {
        }

        public bool IsVariableDescriptorCell(DataGridViewCell cell) => false;
    }
}
