/*
 * Draws a diagram rectangle that shows and edits the execution order number of an IOrderSorting
 * element. ExecutionOrder reads and writes the element's Order. A change refreshes the label text
 * and sets a highlight stroke. LabelEdit is the shape's only label; its in-place editor uses a
 * bold font and hides itself when Enter is pressed.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace ProgramRelayFBD
{
    public sealed class ShapeOrderExecution : NRectangleShape
    {
        #region Поля

        /// <summary>
        /// The shape stores no order of its own; the number always lives in this element.
        /// </summary>
        readonly IOrderSorting _element;

        static readonly NFillStyle _background = new NGradientFillStyle(GradientStyle.DiagonalLeft, GradientVariant.Direct, Color.SteelBlue, Color.White);

        #endregion

        #region Свойства

        /// <summary>
        /// номер выполнения
        /// </summary>
        public int ExecutionOrder
        {
            get => _element.Order;
            // Assigning the current value does nothing, so the label and stroke are left alone.
            set
            {
                if (_element.Order == value)
                    return;
                _element.Order = value;
                OnExecutionOrderChanged();
            }
        }

        public IOrderSorting Element => _element;

        #endregion

        #region Конструкторы

        public ShapeOrderExecution() { }

        public ShapeOrderExecution(NRectangleF rect, IOrderSorting element)
            : base(rect)
        {
            _element = element;

            Style.FillStyle = _background;
            Style.ShadowStyle = new NShadowStyle(ShadowType.DropShadow, Color.Gray, new NPointL(4, 4), 1.0f, new NLength(3));
            Style.InteractivityStyle = new NInteractivityStyle();
            Style.InteractivityStyle.Cursor.Type = CursorType.Move;

            Protection = new NAbilities((AbilitiesMask)16777207);

            // Removing the inherited labels leaves the LabelEdit as the only label and the default
            // one.
            Labels.RemoveAllChildren();

            var label = new LabelEdit();
            Labels.AddChild(label);
            Labels.DefaultLabelUniqueId = label.UniqueId;

            // The initial text uses the invariant culture.
            this.Text = element.Order.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Приватные методы

        /// <summary>
        /// The text is rewritten only when it differs, but the highlight stroke is applied on every
        /// change.
        /// </summary>
        private void OnExecutionOrderChanged()
        {
            var label = this._element.Order.ToString();
            if (!string.Equals(label, Labels.DefaultLabel.Text, StringComparison.CurrentCulture))
            {
                Labels.DefaultLabel.Text = label;
            }

            Style.StrokeStyle = NativeMethods.StyleHighlight;
        }

        #endregion

        /// <summary>
        /// Throws InvalidOperationException when no event sink service is available. Listeners are
        /// removed from the direct children of each node, not from the nodes themselves.
        /// </summary>
        internal void RemoveAllChildEventListeners()
        {
            if (EventSinkService is not { } es)
                throw new InvalidOperationException();
            foreach (var node in Nodes.SelectMany(GetAllChild))
                es.RemoveAllNodeEventListeners(node);
        }

        /// <summary>
        /// Only one level deep: a non-composite node yields nothing, and grandchildren are not
        /// visited.
        /// </summary>
        static IEnumerable<INNode> GetAllChild(INNode diagramElement)
        {
            if (diagramElement is not INNodeComposite nc)
                yield break;
            foreach (var c in nc.Children(null).Cast<INNode>())
                yield return c;
        }
    }

    public sealed class LabelEdit : NBoundsLabel
    {
        internal const string NamePropertyText = "Text";

        /// <summary>
        /// Both handlers are detached once the control's handle is destroyed, and the local handler
        /// also unsubscribes itself.
        /// </summary>
        public override  System.Windows.Forms.Control CreateInplaceEditControl(NPointF point)
        {
            var control = base.CreateInplaceEditControl(point);

            void handler(object a, EventArgs b)
            {
                control.HandleDestroyed -= handler;
                control.KeyDown -= control_KeyDown;
            }
            control.HandleDestroyed += handler;
            control.KeyDown += control_KeyDown;

            control.Font = new(control.Font, FontStyle.Bold);
            return control;
        }

        /// <summary>
        /// Suppressing the key press keeps Enter from reaching the control, and the editor is then
        /// hidden.
        /// </summary>
        private static void control_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode is not System.Windows.Forms.Keys.Enter) 
                return;
            
            e.SuppressKeyPress = true;
            ((System.Windows.Forms.Control)sender).Hide();
        }

    }
}
