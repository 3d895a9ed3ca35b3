/*
 * Presenter for the usages panel that holds the tree nodes and selected node, handles double
 * clicks and key presses, refreshes the panel and releases usages.
 */
using Nevron.UI.WinForm.Controls;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel
{
    public interface IUsagesPanelPresenter
    {
        NTreeNodeCollection TreeNodeCollection { get; set; }
        NTreeNode SelectedTreeNode { get; set; }

        void DoubleClickByTreeNode(NLightUIItem treeNode);
        void HandleKeyPress(KeyEventArgs args);
        void RefreshUsagesPanel();
        void ReleaseUsages();
    }
}
