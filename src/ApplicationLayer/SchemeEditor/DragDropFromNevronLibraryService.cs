/*
 * Handles dragging library masters onto the scheme view. A singleton default service refuses every
 * drop and ignores drops. The library service re-reads a fresh element copy from the drag data on
 * every event. On enter it records the area the element may move in, and on over it aborts the
 * drag once the element's rectangle, centred on the cursor, leaves that area. On drop it adds the
 * element to the active layer, shifts it by the preview's offset and selects it.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

internal class DragDropDefaultService : IDragDropElementService
{
    /// <summary>
    /// Single shared instance; the constructor is private.
    /// </summary>
    public static IDragDropElementService Instance { get; } = new DragDropDefaultService();

    private DragDropDefaultService()
    {
    }

    public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
    {
    }

    public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e) => false;

    public bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e) => false;
}

internal partial class DragDropFromNevronLibraryService : IDragDropElementService
{
    /// <summary>
    /// The element of the dragged library master, copied with new ids so that it can be placed on the scheme; null when
    /// the data holds no master or the master holds no element.
    /// </summary>
    private static Element ExtractElement(IDataObject data)
    {
        if (data?.GetData(NLibraryDataObject.Format) is not NLibraryDataObject libraryData)
        {
            return null;
        }

        // Cloning with a new table gives new ids on every call, so each drag event builds a
        // separate copy, and only the one made in Drop is added.
        return (Element)libraryData.Master.Children(null).OfType<Element>().FirstOrDefault()?.CloneWithNewUniqueId(new Hashtable());
    }

    /// <summary>
    /// Empty until CanDropOnEnter sets it; while empty, CanDropOnOver accepts any position. It
    /// keeps the value from the last enter.
    /// </summary>
    private NRectangleF _rectLimit = NRectangleF.Empty;

    public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
    {
        var element = ExtractElement(e.Data);
        if (element == null)
        {
            return;
        }

        //начинаем месседж блок, отключающий перерисовку View
        var drawingView = dragDropTargetTool.View;
        drawingView.LockRefresh = true;
        try
        {
            //вставляем элемент на Active layer
            dragDropTargetTool.Document.ActiveLayer.AddChild(element);

            //сдвигаем на нужное смещение
            var indicatorRectangle = drawingView.PreviewManager.Preview;

            // Shifts by how far the preview moved: starting at (10, 10) and now at (60, 30), the
            // element moves by (50, 20).
            var transaction = new NBatchTranslate(dragDropTargetTool.Document, new NNodeList(new[] { element }))
                .Translate(indicatorRectangle.CurrentBounds.X - indicatorRectangle.StartBounds.X,
                    indicatorRectangle.CurrentBounds.Y - indicatorRectangle.StartBounds.Y, false, false);

            drawingView.ProcessTransactionResult(transaction);

            //выделяем
            drawingView.Selection.SingleSelect(new NNodeList(new[] { element }));
        }
        finally
        {
            //освобождаем View для перерисовки
            drawingView.LockRefresh = false;
        }

        drawingView.Focus();
    }

    public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
    {
        var element = ExtractElement(e.NewValue.Data);
        if (element == null)
        {
            return false;
        }

        // The area from GetRectMove for this document bounds later CanDropOnOver checks.
        _rectLimit = element.GetRectMove(dragDropTargetTool.Document);

        return true;
    }

    public bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
    {
        var element = ExtractElement(e.NewValue.Data);
        if (element == null)
        {
            return false;
        }

        var cursorPoint = dragDropTargetTool.View.PointToClient(Cursor.Position);
        if (_rectLimit != NRectangleF.Empty)
        {
            // The client point is mapped to world coordinates by inverting SceneToWorld. A 40 by
            // 20 element at (100, 50) gives the rectangle (80, 40, 40, 20).
            var point = dragDropTargetTool.View.SceneToWorld.InvertPoint(new NPointF(cursorPoint));
            var indicatorRectangle = new NRectangleF(point.X - element.Width / 2, point.Y - element.Height / 2,
                element.Width, element.Height);
            if (!_rectLimit.Contains(indicatorRectangle))
            {
                // Leaving the area ends the whole drag on the tool, not just this position.
                e.NewValue.Effect = DragDropEffects.None;
                dragDropTargetTool.Abort();
                return false;
            }
        }

        return true;
    }
}
