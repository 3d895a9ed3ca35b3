/*
 * Keyboard tool that nudges the selection with the arrow keys. It refuses an arrow key when the
 * combined bounds of the selected elements already touch that side of their shared allowed area.
 * Each nudge override brackets the base call with view and document update calls.
 */
using Nevron.Diagram.WinForm;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Класс инструмента для перемещения объекта с клавиатуры.
    /// </summary>
    public sealed class NMyKeyboardTool : NKeyboardTool
    {
        /// <summary>
        /// Rebuilt from the current selection on every IsInputKey call.
        /// </summary>
        private NMyMoveTool.MoveElements moveElement;

        /// <summary>
        /// Конструктор <see cref="NMyKeyboardTool"/>.
        /// </summary>
        public NMyKeyboardTool()
        {
            moveElement = new NMyMoveTool.MoveElements();
        }

        /// <summary>
        /// Выполняет перенос.
        /// </summary>
        protected override void NudgeOrResizeLeft()
        {
            // Opened in this order and closed in reverse around the base nudge; the other three
            // directions follow the same pattern.
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeLeft();

            Document.EndUpdate();
            View.EndInit();
        }

        /// <summary>
        /// Выполняет перенос.
        /// </summary>
        protected override void NudgeOrResizeBottom()
        {
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeBottom();

            Document.EndUpdate();
            View.EndInit();
        }

        /// <summary>
        /// Выполняет перенос.
        /// </summary>
        protected override void NudgeOrResizeRight()
        {
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeRight();

            Document.EndUpdate();
            View.EndInit();
        }

        /// <summary>
        /// Выполняет перенос.
        /// </summary>
        protected override void NudgeOrResizeTop()
        {
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeTop();

            Document.EndUpdate();
            View.EndInit();
        }

        /// <summary>
        /// Проверка курсора.
        /// </summary>
        /// <param name="keyData">Данные клавиши клавиатуры.</param>
        /// <returns></returns>
        public override bool IsInputKey(Keys keyData)
        {
            // Only Element nodes are added. Their allowed areas intersect, so the group moves only
            // where every member may go.
            moveElement.Reset();
            foreach (object item in View.Selection.Nodes)
            {
                var element = item as Element;
                if (element != null)
                {
                    moveElement.Add(element, Controller.MouseInfo.ScenePoint, Document);
                }
            }

            // With no elements selected the bounds stay empty and every key goes straight to the
            // base check.
            if (moveElement.RectElemMove != Nevron.GraphicsCore.NRectangleF.Empty)
            {
                switch (keyData)
                {
                    case Keys.Left:
                        // Left is refused once the left edge reaches the limit: bounds X 10 with
                        // limit X 10 returns false, while X 11 lets the key through.
                        if (moveElement.RectElemMove.X <= moveElement.RectLimit.X)
                        {
                            return false;
                        }
                        break;
                    case Keys.Right:
                        // Right and Down compare the far edges (X plus width, Y plus height)
                        // against the limit's far edges.
                        if (moveElement.RectElemMove.Right >= moveElement.RectLimit.Right)
                        {
                            return false;
                        }
                        break;
                    case Keys.Up:
                        if (moveElement.RectElemMove.Y <= moveElement.RectLimit.Y)
                        {
                            return false;
                        }
                        break;
                    case Keys.Down:
                        if (moveElement.RectElemMove.Bottom >= moveElement.RectLimit.Bottom)
                        {
                            return false;
                        }
                        break;
                }
            }

            // Keys other than the four arrows, and arrows that still have room, fall through to
            // the base decision.
            return base.IsInputKey(keyData);
        }
    }
}
