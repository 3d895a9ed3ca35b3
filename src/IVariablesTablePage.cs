/*
 * Contract for a variables table page. It exposes the selected variable decorator, title, data
 * grid, page config and context menu commands. It raises Enter and context-menu events, and has
 * hooks for closing, OK and activation that return bools, plus an error check. Disposing releases
 * the page.
 */
using Nevron.UI.WinForm.Controls;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public interface IVariablesTablePage : IDisposable
    {
        event EventHandler EnterPressed;
        event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;

        VariableInfoBaseDecorator SelectedVariableDecorator { get; }
        string Title { get; }

        void SetCurrentVariable(BaseVariableInfo variableInfo);
        bool ContainsVariable(Guid variableInfoUId);
        NCommand[] GetContextMenuCommands();
        VariablesPageConfig GetCurrentPageConfig();
        string GetTitleOwnerWindow();
        DataGridView GetDataGrid();

        bool OnClosing();
        bool OnOk();
        void OnActivated();
        bool IsErrorsExists();
    }
}
