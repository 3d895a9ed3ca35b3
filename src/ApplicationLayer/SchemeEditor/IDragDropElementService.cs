/*
 * Drag-and-drop handling for a drag-drop target tool: decides from cancelable event args whether a
 * drop is allowed on enter and on over, and performs the drop.
 */
using System.Windows.Forms;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IDragDropElementService
{
    void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e);
    bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e);
    bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e);
}
