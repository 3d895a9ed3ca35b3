/*
 * Opens the variables manager for a presenter with its reference service and configuration view
 * model over an owner window. Show returns nothing, while SelectVariable takes the same arguments
 * and returns a VariableInfoBaseDecorator.
 */
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowVariablesManager
    {
        void Show(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner);
        VariableInfoBaseDecorator SelectVariable(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner);
    }
}
