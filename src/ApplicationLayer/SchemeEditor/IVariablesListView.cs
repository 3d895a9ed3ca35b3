/*
 * View exposing a drag-drop variables tree and a references tree view.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IVariablesListView
{
    TreeViewDragDrop VariablesView { get; }

    NTreeView RefencesView { get; }
}
