/*
 * Mouse move tool that keeps dragged shapes inside an allowed rectangle and out of restricted plug
 * areas. StartMove fills a MoveElements tracker with the selected non-connector shapes and the
 * connectors internal to the selection, loads the restricted areas and opens a history group. Move
 * advances the tracker to each mouse point and passes the step to the base tool only when the new
 * bounds stay inside the limit and clear every restricted area. EndMove commits the history.
 * MoveElements is also the bounds tracker used by the keyboard and create-variable tools.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using ProgramRelayFBD.ApplicationLayer.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Класс инструмента для перемещения элемента мышкой.
    /// </summary>
    public sealed class NMyMoveTool : NMoveTool
    {
        private readonly MoveElements moveElement;
        private readonly GetRestrictedPlugAreaService _restrictedAreaService = new GetRestrictedPlugAreaService();

        /// <summary>
        /// Конструктор <see cref="NMyMoveTool"/>.
        /// </summary>
        public NMyMoveTool()
        {
            moveElement = new MoveElements();
            Mode = MoveToolMode.Default;
            AllowDuplication = false;
        }

        /// <summary>
        /// Метод окончания перемещения элемента. Записывает действие перемещения в историю.
        /// </summary>
        /// <param name="commit">Фиксировать в истории?</param>
        protected override void EndMove(bool commit)
        {
            // A drag with no tracked shapes, or one that ends where it started, ends without a
            // base commit, but history is still committed so the transaction from StartMove is
            // closed.
            if (moveElement.Empty || StartMouseInfo.ScenePoint == moveElement.PointLastPos)
            {
                base.EndMove(false);
                ((HistoryManager)Document.GetServiceOfType(typeof(HistoryManager)))?.Commit();
                return;
            }

            // The base end of move runs between the update calls; Commit runs only after both are
            // closed.
            View.BeginInit();
            Document.BeginUpdate();

            base.EndMove(commit);
            var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));

            Document.EndUpdate();
            View.EndInit();

            history?.Commit();
        }

        /// <summary>
        /// Метод начала перемещения элемента мышкой.
        /// </summary>
        protected override void StartMove()
        {
            moveElement.Reset();

            var view = View as DrawingView;
            if (view != null)
            {
                foreach (INNode node in View.Selection.Nodes)
                {
                    // Routable connectors are skipped here; only connectors internal to the
                    // selection are added below.
                    if (!(node is NRoutableConnector))
                    {
                        moveElement.Add(node as NShape, StartMouseInfo.ScenePoint, Document);
                    }
                }
            }

            // Internal connectors add to the tracked bounds and are then multi-selected so they
            // move with the shapes.
            NNodeList internalConnectors = view.Selection.Nodes.GetInternalConnectors();

            foreach (NShape item in internalConnectors)
            {
                 moveElement.Add(item, StartMouseInfo.ScenePoint, Document);
            }

            // Restricted areas are read once per drag and kept until the next StartMove.
            moveElement.SetRestrictedMoveAreas(_restrictedAreaService.GetRestrictedMoveAreas(view));

            view.Selection.MultiSelect(internalConnectors);

            var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
            // Opened before base.StartMove so every change of the drag falls into the group that
            // EndMove commits.
            history?.StartTransaction(new GroupAction("Move element", this.Document));

            base.StartMove();
        }

        /// <summary>
        /// Метод перемещения элемента мышкой.
        /// </summary>
        protected override void Move()
        {
            if (moveElement.Empty)
            {
                return;
            }

            moveElement.Translate(Controller.MouseInfo.ScenePoint);

            // Blocked steps are dropped, but Translate has already advanced the tracker and its
            // last point, so later checks start from the pointer's new position.
            if (!moveElement.Contains() || moveElement.IntersectsWithRestrictedAreas())
            {
                return;
            }

            base.Move();
        }

        /// <summary>
        /// Устанавливает курсор.
        /// </summary>
        /// <param name="cursor">Курсор.</param>
        protected override void RequestReadyToActivateCursor(Cursor cursor)
        {
            var drawingView = View as DrawingView;
            // The ready cursor is requested only when the view has a connector tool and that tool
            // is disabled; otherwise the request is ignored.
            if (drawingView != null && (drawingView.ToolConnector != null && !drawingView.ToolConnector.Enabled))
            {
                base.RequestReadyToActivateCursor(cursor);
            }
        }

        /// <summary>
        /// Класс ограничивающего прямоугольника перемещаемых элементов
        /// </summary>
        public class MoveElements
        {
            /// <summary>
            /// Empty means no limit yet. The first Element sets it from GetRectMove, and each later
            /// Element intersects it.
            /// </summary>
            private NRectangleF rectLimit = NRectangleF.Empty;
            private NRectangleF rectElemMove = NRectangleF.Empty;
            private List<NRectangleF> _restrictedAreas = new List<NRectangleF>();

            /// <summary>
            /// Union of the protection masks of all added shapes.
            /// </summary>
            private AbilitiesMask protection;
            private NPointF pointLastPos;

            internal MoveElements()
            {
            }

            internal NPointF PointLastPos
            {
                get { return pointLastPos; }
            }

            internal NRectangleF RectLimit
            {
                get { return rectLimit; }
            }

            internal NRectangleF RectElemMove
            {
                get { return rectElemMove; }
            }

            /// <summary>
            /// Формирование прямоугольника передвигаемого объекта
            /// </summary>
            /// <param name="shape">Элемент</param>
            /// <param name="pointStart">Стартовая точка перемещения</param>
            /// <param name="drawing">Документ</param>
            internal void Add(NShape shape, NPointF pointStart, NDrawingDocument drawing)
            {
                if (shape == null)
                {
                    return;
                }

                // Bounds grow to the union of all added shapes: shapes at (0,0,10,10) and
                // (20,0,10,10) give (0,0,30,10).
                rectElemMove = rectElemMove == NRectangleF.Empty ? shape.Bounds : NRectangleF.Union(rectElemMove, shape.Bounds);

                if (shape is Element)
                {
                    var element = (Element)shape;
                    rectLimit = rectLimit == NRectangleF.Empty ? element.GetRectMove(drawing) : NRectangleF.Intersection(rectLimit, element.GetRectMove(drawing));
                }

                protection |= shape.Protection.Mask;
                // Overwritten on each call; all shown callers pass the same start point for every
                // shape in one gathering.
                pointLastPos = pointStart;
            }

            /// <summary>
            /// Обнуление прямоугольников
            /// </summary>
            internal void Reset()
            {
                rectElemMove = NRectangleF.Empty;
                rectLimit = NRectangleF.Empty;
                // pointLastPos and the restricted areas survive Reset; the next Add sets the point
                // again.
                protection = 0;
            }

            internal bool Empty
            {
                get { return rectElemMove == NRectangleF.Empty; }
            }

            /// <summary>
            /// Выполняет передвижение элемента
            /// </summary>
            /// <param name="mousePoint">Точка, в которую переносим</param>
            internal void Translate(NPointF mousePoint)
            {
                // Horizontal movement is zeroed when the combined mask contains CanResize;
                // vertical movement always follows the mouse. From (10,10) to (15,12) the bounds
                // shift by (5,2), or by (0,2) when that bit is set.
                rectElemMove.Translate((protection & AbilitiesMask.CanResize) != AbilitiesMask.CanResize ? mousePoint.X - pointLastPos.X : 0, mousePoint.Y - pointLastPos.Y);
                pointLastPos = mousePoint;
            }

            /// <summary>
            /// Содержит ли прямоугольник объекта
            /// </summary>
            internal bool Contains()
            {
                // An empty limit means unconstrained; otherwise the bounds must lie wholly inside
                // it.
                return rectLimit == NRectangleF.Empty || rectLimit.Contains(rectElemMove);
            }

            internal bool IntersectsWithRestrictedAreas()
            {
                // Any overlap with a restricted area counts, however small.
                return _restrictedAreas.Any(item => item.IntersectsWith(rectElemMove));
            }

            public void SetRestrictedMoveAreas(IEnumerable<NRectangleF> restrictedMoveAreas)
            {
                // Copies the given areas into a new list, replacing the previous set.
                _restrictedAreas = restrictedMoveAreas.ToList();
            }
        }
    }
}
