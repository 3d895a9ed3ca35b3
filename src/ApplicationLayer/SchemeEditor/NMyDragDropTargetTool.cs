/*
 * Handles items dropped onto the diagram by delegating to a strategy that is picked on drag-enter
 * from the dragged data. A tree node tagged with variable info gets the variable-reference
 * strategy, data carrying the "Library Data Object" format gets the library strategy, and anything
 * else gets the default. Drag-over reuses the strategy picked on enter. A drop runs it inside an
 * "Insert Element" history transaction when a history manager exists and reports errors in a
 * message box. The strategy is then reset to the default.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class NMyDragDropTargetTool : NDragDropTargetTool
    {
        /// <summary>
        /// Set on each drag-enter and reset to the default after every drop, whatever its outcome.
        /// </summary>
        private IDragDropElementService _dragDropStrategy;

        public NMyDragDropTargetTool()
        {
            _dragDropStrategy = DragDropDefaultService.Instance;
        }

        private static IDragDropElementService SelectStrategy(IDataObject data)
        {
            // Null when the data holds no tree node or the node is not a light UI object.
            var lightUiObject = data.GetData(typeof(NTreeNode)) as NLightUIObject;
            if (lightUiObject != null && lightUiObject.Tag is BaseVariableInfo)
            {
                return new DragDropVariableReferenceService(VariableElementFactory.Instance);
            }
            else if (data.GetFormats().Contains("Library Data Object"))
            {
                // A new instance is created for each drag, unlike the shared default instance.
                return new DragDropFromNevronLibraryService();
            }
            else
            {
                return DragDropDefaultService.Instance;
            }
        }

        public override bool ProcessDragEnter(DragEventArgs e)
        {
            _dragDropStrategy = SelectStrategy(e.Data);
            var eventArgs = new CancelableEventArgs<DragEventArgs>(e);
            // The strategy can veto the drop; if it marked the event handled the base tool is
            // skipped, otherwise the base result decides.
            return _dragDropStrategy.CanDropOnEnter(this, eventArgs) && (eventArgs.Handled || base.ProcessDragEnter(e));
        }

        public override bool ProcessDragOver(DragEventArgs e)
        {
            var eventArgs = new CancelableEventArgs<DragEventArgs>(e);
            return _dragDropStrategy.CanDropOnOver(this, eventArgs) && (eventArgs.Handled || base.ProcessDragOver(e));
        }

        public override bool ProcessDragDrop(DragEventArgs e)
        {
            // The history manager may be absent here; the drop then runs without a transaction.
            var historyManager = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
            bool hasHisotyManager = historyManager != null;

            try
            {
                if (hasHisotyManager)
                {
                    historyManager.StartTransaction(new GroupAction("Insert Element", Document));
                }

                _dragDropStrategy.Drop(this, e);

                // Ends the drag move; success is the only path that returns true.
                EndMove(false);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                // Rolls back the partial insert and shows the exception's own message, owned by
                // the view.
                if (hasHisotyManager)
                {
                    historyManager.Rollback();
                }

                Owen.ExternalInterfaces.MessageBoxEx.Show(
                    ex.Message,
                    Brand.Current.AppTitle,
                    MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation,
                    View);
            }
            catch (Exception)
            {
                // Any other exception shows a fixed generic text instead of the exception message.
                Owen.ExternalInterfaces.MessageBoxEx.Show(
                    Resources.DragDropVariableReferenceUnknownException,
                    Resources.UnknownError,
                    MessageBoxButtons.OK,
                    OwenSystemImages.Error);
            }
            finally
            {
                if (hasHisotyManager)
                {
                    // Commit runs on every path in finally, including after the rollback above.
                    historyManager.Commit();
                }

                _dragDropStrategy = DragDropDefaultService.Instance;
            }

            // Reached only after one of the catch blocks has run.
            return false;
        }
    }
}
