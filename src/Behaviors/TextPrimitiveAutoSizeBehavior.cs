/*
 * Resizes the element that owns a text primitive to fit the primitive's text, measured in
 * millimetres with the primitive's font against the view's window. The new size is never below the
 * configured minimum less 1.25 and is rounded up to a step of 5. For right alignment the element
 * is then moved back by its change in width and height. Nothing happens while the element has no
 * drawing or no view can be found.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Owen.ExternalInterfaces;
using  ProgramRelayFBD.Annotations;
using ProgramRelayFBD.Properties;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.Behaviors
{
    [Serializable]
    public sealed class TextPrimitiveAutoSizeBehavior : ICloneable
    {
        /// <summary>
        /// Controls both the width allowed for measuring and whether the element is moved after
        /// resizing.
        /// </summary>
        private readonly HorizontalAlignment _horizontalAlignment;
        private readonly NSizeF _minSize;

        public TextPrimitiveAutoSizeBehavior(NSizeF minSize, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left)
        {
            _horizontalAlignment = horizontalAlignment;
            _minSize = minSize;
        }

        public void RefreshTextPrimitive(NTextPrimitive textPrimitive)
        {
            if (textPrimitive == null)
                throw new ArgumentNullException(nameof(textPrimitive));

            // The primitive's grandparent must be an Element; any other owner is an error rather
            // than a silent skip.
            if (!(textPrimitive.ParentNode.ParentNode is Element element))
            {
                throw new InvalidOperationException(Resources.ParentElementMustBeDerivedFromElement);
            }

            var document = element.Drawing;

            if (document == null)
                return;

            // When the drawing reports no main view, the main form's active view is used instead.
            var view = document.GetMainView() ?? Program.MainForm?.ActiveView as NDrawingView;

            if (view == null)
                return;

            var textStyle = textPrimitive.Style.TextStyle;
            using (var graphics = Graphics.FromHwnd(view.Handle))
            {
                graphics.PageUnit = GraphicsUnit.Millimeter;
                using (var font = textStyle.FontStyle.CreateFont(view.MeasurementUnitConverter))
                {
                    // Offset from the drawing's rectangle when it implements IRectangleToMoving,
                    // else zero; it is subtracted twice from the available width.
                    var shift = (document as IRectangleToMoving)?.GetRectangle().X ?? 0;
                    // Right-aligned text may use the room up to the element's right edge; other
                    // alignments use the room from the element's left edge to the drawing's width.
                    // For example, a drawing 200 wide, an element at X 50 and a shift of 10 give
                    // 200 - 50 - 20 = 130.
                    var maxWidth = _horizontalAlignment == HorizontalAlignment.Right
                        ? Convert.ToInt32(element.Bounds.X + element.Bounds.Width - shift * 2)
                        : Convert.ToInt32(document.Width - element.Bounds.X - shift * 2);

                    const int minHeight = 5;

                    // A primitive that supplies its own format keeps it; any other primitive gets
                    // one built from its style.
                    var stringFormat = textPrimitive is IAutoSizeTextPrimitive autoSizePrimitiv
                        ? autoSizePrimitiv.GetStringFormat()
                        : CreateStringFormat(textPrimitive.Style.TextStyle.StringFormatStyle);
                    var measuredSize = MeasureTextPrimitiveContent(
                        textPrimitive.Text,
                        stringFormat,
                        graphics,
                        font,
                        new Size(maxWidth, minHeight));

                    var width = Math.Max(measuredSize.Width, _minSize.Width - 1.25f);
                    var height = Math.Max(measuredSize.Height, _minSize.Height - 1.25f);

                    // Rounds up to the next multiple of 5 and adds a full step when the value is
                    // already on one: 12.3 becomes 15, and 15 becomes 20.
                    width += 5 - width % 5;
                    height += 5 - height % 5;

                    var currentBounds = element.Bounds;

                    element.Resize(width, height);

                    // Change caused by the resize, taken from the bounds saved before it.
                    var dx = element.Width - currentBounds.Width;
                    var dy = element.Height - currentBounds.Height;

                    if (_horizontalAlignment != HorizontalAlignment.Right)
                        return;

                    element.Translate(-dx, -dy);
                }
            }
        }

        private static SizeF MeasureTextPrimitiveContent(string text, StringFormat stringFormat, Graphics graphics, Font font, Size layotArea)
        {
            return graphics.MeasureString(text, font, layotArea, stringFormat);
        }

        private StringFormat CreateStringFormat([CanBeNull] NStringFormatStyle stringFormatStyle)
        {
            return new StringFormat(StringFormatFlags.NoClip | StringFormatFlags.FitBlackBox)
            {
                Trimming = StringTrimming.Character,
                LineAlignment = stringFormatStyle != null
                    ? stringFormatStyle.VertAlign.ConvertVerticalAlignment()
                    : StringAlignment.Center,
                Alignment = stringFormatStyle != null
                    ? stringFormatStyle.HorzAlign.ConvertHorizonalAlignment()
                    : StringAlignment.Center
            };
        }

        #region ICloneable
        /// <summary>
        /// Returns this instance; both fields are readonly, so the clone and the original cannot
        /// diverge.
        /// </summary>
        public object Clone()
        {
            return this;
        }
        #endregion
    }
}
