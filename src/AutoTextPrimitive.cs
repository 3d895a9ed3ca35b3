/*
 * A text primitive drawn in blue, centered, in the element block font, which resizes itself on
 * every text change to fit the new text while keeping its right edge in place.
 */
using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    [Serializable]
    public sealed class AutoTextPrimitive : NTextPrimitive
    {
        public AutoTextPrimitive()
            :base()
        {

        }

        public AutoTextPrimitive(string text, NRectangleF rect)
            : base(text, rect)
        {
            this.Style = new NStyle();
            Style.TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.Blue);
            Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Center;
            Style.TextStyle.StringFormatStyle.VertAlign = VertAlign.Top;
        }

        public override string Text
        {
            get => base.Text;
            // Setting the text requires the primitive to sit under an NShape and throws otherwise.
            // Without a drawing, the text changes but the bounds do not. Bounds are recomputed for
            // each view, so with several views the last one wins.
            set
            {
                base.Text = value;
                var shape = this.ParentNode.ParentNode as NShape;
                if (shape == null)
                {
                    throw new InvalidOperationException();
                }
                var drawing = shape.Drawing;
                if (drawing == null)
                {
                    return;
                }
                foreach (NDrawingView view in drawing.Views)
                {
                    using (Font font = new Font(ElementBlock.FontName, ElementBlock.FontSize))
                    {
                        var textSize = TextRenderer.MeasureText(value, font);
                        NRectangleF rectMap = view.SceneToDevice.InvertRect(new NRectangleF(0, 0, textSize.Width, textSize.Height));
                        rectMap.Width *= view.ScaleX;
                        rectMap.Height *= view.ScaleY;
                        // Sizes are rounded up to whole steps of 2.5: a width of 6.1 becomes 3
                        // steps, or 7.5.
                        float width = (float)Math.Ceiling(rectMap.Width / 2.5f);
                        float height = (float)Math.Ceiling(rectMap.Height / 2.5f);
                        float widthNew = width * 2.5f;
                        float heightNew = height * 2.5f;
                        var rectOld = this.Bounds;
                        // This is the distance from the new left edge to the shape's right edge,
                        // padded up to a multiple of 5. With the right edges aligned and widthNew
                        // 7.5, the remainder is 2.5 and the width grows to 10.
                        float remainder = (shape.Bounds.Right - rectOld.Right + widthNew) % 5f;
                        if (remainder > 0.01f)
                        {
                            widthNew += 5f - remainder;
                        }
                        this.Bounds = new NRectangleF(rectOld.Right - widthNew, rectOld.Y, widthNew, heightNew);
                    }
                }
            }
        }
    }
}
