using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Text that does not fit its bounds is cut and ends with an ellipsis, so a long title stays
    /// inside the element's body.
    /// </summary>
    [Serializable]
    public sealed class EllipsisTextPrimitive : NTextPrimitive
    {
        private const string Ellipsis = "…";

        public EllipsisTextPrimitive(string text, NRectangleF rect)
            : base(text, rect)
        {
        }

        public override void Paint(NPaintContext context)
        {
            if (!Visible || IsInplaceEditing)
            {
                return;
            }
            var textStyle = ComposeStyle().TextStyle ?? new NTextStyle();
            context.TextRenderer.PaintText(textStyle, FitText(context.TextRenderer, textStyle), Bounds);
        }

        /// <summary>
        /// The longest start of the text that, with the ellipsis, fits the width on one line.
        /// </summary>
        private string FitText(NTextPainter painter, NTextStyle textStyle)
        {
            var text = Text ?? string.Empty;
            var unbounded = new NRectangleF(0, 0, 0, 0);
            if (Bounds.Width <= 0 || painter.MeasureText(textStyle, text, unbounded).Width <= Bounds.Width)
            {
                return text;
            }
            for (var length = text.Length - 1; length > 0; length--)
            {
                var cut = text.Substring(0, length) + Ellipsis;
                if (painter.MeasureText(textStyle, cut, unbounded).Width <= Bounds.Width)
                {
                    return cut;
                }
            }
            return Ellipsis;
        }
    }
}
