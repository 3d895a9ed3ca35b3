/*
 * View model of variables that holds a selected decorator and description text, builds tree nodes
 * for given columns and lists the decorators.
 */
using Nevron.UI.WinForm.Controls;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IVariableCollectionViewModel
    {
        VariableInfoBaseDecorator SelectedVariableDescription { get; set; }
        string Description { get; }

        IEnumerable<NTreeNode> GetTreeNodes(IList<NTreeListColumn> columns);
        IEnumerable<VariableInfoBaseDecorator> GetVariableDecorators();
    }
}
