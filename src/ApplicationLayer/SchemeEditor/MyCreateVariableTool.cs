/*
 * Drag tool that places a prepared Element on the scheme. Activate centers the element on the
 * start mouse point and records its bounds in a MoveElements tracker. Mouse moves shift that
 * tracker and switch between the tool cursor and no-drop, depending on whether the bounds fit the
 * element's allowed area. A click inside the area adds the element to the active layer within a
 * history group, disables the tool and raises VariableInserted. The cursor icon is loaded lazily
 * and released by Dispose.
 */
using ProgramRelayFBD.Properties;
using System;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Класс инструмента создания переменной
    /// </summary>
    public sealed class MyCreateVariableTool : NDrawingDragTool, IDisposable
    {
        /// <summary>
        /// Set by Activate and later added to the active layer by ProcessClick.
        /// </summary>
        private Element insertingElement;
        private NCommandContext _menuCreateVariable;

        /// <summary>
        /// Tracks the element's moving bounds and its allowed rectangle for the current placement.
        /// </summary>
        private readonly NMyMoveTool.MoveElements moveElement;

        private Cursor _toolCursor;

        /// <summary>
        ///     Событие проставления переменной
        /// </summary>
        public event EventHandler VariableInserted;

        /// <summary>
        ///     Контекстное меню, которое показывается при нажатии на правую кнопку мышки
        /// </summary>
        public NCommandContext MenuCreateVariable
        {
            get { return _menuCreateVariable; }
            set { _menuCreateVariable = value; }
        }

        /// <summary>
        ///     Создает экземпляр класса <see cref="MyCreateVariableTool" />
        /// </summary>
        public MyCreateVariableTool()
        {
            moveElement = new NMyMoveTool.MoveElements();
        }

        /// <summary>
        ///     Активирует инструмент
        /// </summary>
        /// <param name="menuCreateVariable">Контекстное меню</param>
        /// <param name="element">Элемент</param>
        public void Activate(NCommandContext menuCreateVariable, Element element)
        {
            insertingElement = element;
            _menuCreateVariable = menuCreateVariable;

            // Reset drops bounds left over from earlier use. The element is centered before Add,
            // so the recorded bounds sit at the mouse point.
            moveElement.Reset();
            element.Center = StartMouseInfo.ScenePoint;
            moveElement.Add(element, StartMouseInfo.ScenePoint, Document);
        }

        private Cursor GetToolCursor()
        {
            if (_toolCursor == null)
            {
                // Loaded once from an embedded resource and cached; if the resource is missing the
                // cursor stays null and loading is retried on the next call.
                using (var stream = GetType().Assembly.GetManifestResourceStream("ProgramRelayFBD.Resources.cursor_varOut.ico"))
                {
                    if (stream != null)
                        _toolCursor = new Cursor(stream);
                }
            }

            return _toolCursor;
        }

        ///<summary>
        ///Gets/sets a value indicating whether the NTool is enabled:
        ///</summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                // An unchanged value returns early, so the cursor is not reassigned on repeated
                // sets.
                if (Enabled == value)
                {
                    return;
                }

                if (value)
                {
                    Document.Style.InteractivityStyle.Cursor.Cursor = GetToolCursor();
                }
                else
                {
                    Document.Style.InteractivityStyle.Cursor.Type = CursorType.Default;
                }

                base.Enabled = value;
            }
        }

        /// <summary>
        /// Обрабатывает клик мыши
        /// </summary>
        /// <param name="e">Параметры.</param>
        /// <returns></returns>
        public override bool ProcessClick(EventArgs e)
        {
            // A click while the bounds are outside the allowed area inserts nothing and reports
            // the click as unhandled.
            if (!moveElement.Contains())
            {
                return false;
            }

            var doc =  Document;
            var historyManager = (HistoryManager)doc.GetServiceOfType(typeof(HistoryManager));
            // A new transaction is started only when no group is already open, so the insertion
            // joins an open group if there is one.
            if (!historyManager.StartedGroup)
            {
                historyManager.StartTransaction(new GroupAction("Create variable", doc));
            }
            
            // Rounds to the nearest whole unit: X 12.4 gives floor(12.9) = 12, and X 12.5 gives
            // floor(13.0) = 13.
            insertingElement.Location = new NPointF((float)Math.Floor(moveElement.RectElemMove.X + 0.5f), (float)Math.Floor(moveElement.RectElemMove.Y + 0.5f));
            doc.ActiveLayer.AddChild(insertingElement);
            // Grid alignment runs after the element is on the layer, so its final position may
            // differ from the rounded location.
            View.AlignToGrid(new NNodeList(new INNode[] { insertingElement }));
            View.Selection.SingleSelect(insertingElement);

            // The Enabled setter resets the cursor only when the value changes; the explicit reset
            // also covers a tool that was already disabled.
            Enabled = false;
            doc.Style.InteractivityStyle.Cursor.Type = CursorType.Default;

            FireVariableInserted();

            return base.ProcessClick(e);
        }

        public override bool ProcessKeyUp(KeyEventArgs e)
        {
            return base.ProcessKeyUp(e);
        }

        /// <summary>
        /// Обрабатывает перемещение мыши
        /// </summary>
        /// <param name="e">Параметры.</param>
        /// <returns></returns>
        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            // The tracker is moved first, so Contains tests the bounds at the new mouse position.
            moveElement.Translate(Controller.MouseInfo.ScenePoint);
            NCursorAttribute cursor = Document.Style.InteractivityStyle.Cursor;

            if (!moveElement.Contains())
            {
                // The cursor is reassigned only when it differs, so repeated moves outside the
                // area do not reset it.
                if (cursor.Type != CursorType.NoDrop)
                {
                    cursor.Type = CursorType.NoDrop;
                }
                return false;
            }

            Cursor toolCursor = GetToolCursor();
            if (cursor.Cursor != toolCursor)
            {
                cursor.Cursor = toolCursor;
            }

            return base.ProcessMouseMove(e);
        }

        private void FireVariableInserted()
        {
            // Copied to a local so the null check and the call use the same delegate.
            var ev = VariableInserted;

            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     Выполняет задачи, определяемые приложением, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            if (_toolCursor != null)
            {
                _toolCursor.Dispose();
            }
        }
    }
}
