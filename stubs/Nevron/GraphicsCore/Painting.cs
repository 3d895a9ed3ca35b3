// Stand-in for the diagram library's paint context and painters (Nevron.GraphicsCore) over System.Drawing.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Nevron.GraphicsCore
{
    /// <summary>What a paint pass draws on: the graphics (already in scene coordinates) and the scene-to-device transformation.</summary>
    public class NPaintContext
    {
        public NPaintContext(Graphics graphics) : this(graphics, new NMatrix2DF()) { }

        public NPaintContext(Graphics graphics, NMatrix2DF sceneToDevice)
        {
            Graphics = graphics;
            SceneToDevice = sceneToDevice;
            TextRenderer = new NTextPainter(this);
            BackgroundStyleRenderer = new NBackgroundStylePainter(this);
        }

        public Graphics Graphics { get; }

        /// <summary>The device painted on, when the caller gives one.</summary>
        public N2DDeviceGDI Device { get; set; }

        public NMatrix2DF SceneToDevice { get; }

        public NTextPainter TextRenderer { get; }

        public NBackgroundStylePainter BackgroundStyleRenderer { get; }
    }

    /// <summary>Paints and measures texts with a text style.</summary>
    public class NTextPainter
    {
        private readonly NPaintContext _context;

        internal NTextPainter(NPaintContext context)
        {
            _context = context;
        }

        public void PaintText(NTextStyle style, string text, NRectangleF bounds) => PaintText(style, text, bounds, true, null);

        public void PaintText(NTextStyle style, string text, NRectangleF bounds, bool clip, HorizontalAlignment alignment) => PaintText(style, text, bounds, clip, (HorizontalAlignment?)alignment);

        private void PaintText(NTextStyle style, string text, NRectangleF bounds, bool clip, HorizontalAlignment? alignment)
        {
            if (string.IsNullOrEmpty(text)) return;
            style ??= new NTextStyle();
            var g = _context.Graphics;
            var rect = bounds.ToRectangleF();
            if (style.BackplaneStyle?.Visible == true && style.BackplaneStyle.FillStyle != null)
                using (var b = style.BackplaneStyle.FillStyle.CreateBrush(rect)) g.FillRectangle(b, rect);
            using var brush = style.FillStyle?.CreateBrush(rect) ?? new SolidBrush(Color.Black);
            using var format = (style.StringFormatStyle ?? new NStringFormatStyle()).CreateStringFormat();
            if (alignment.HasValue)
                format.Alignment = alignment == HorizontalAlignment.Left ? StringAlignment.Near : alignment == HorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Center;
            if (!clip) format.FormatFlags |= StringFormatFlags.NoClip;
            rect.Offset(style.Offset.X.Value, style.Offset.Y.Value);
            InDeviceUnits(style, (font, scale) =>
            {
                rect = new RectangleF(rect.X * scale, rect.Y * scale, rect.Width * scale, rect.Height * scale);
                // Mono measures a line lower than it draws it, and draws digits at the very top of the line: any text of one
                // line whose box is lower than the font's line height (a value box, sized to one measured line) is scaled to
                // the box and its outline drawn inside it, as far from the sides as from the top where the box is wide enough.
                var line = font.GetHeight(g);
                if (rect.Height > 0 && rect.Height < line && text.IndexOf('\n') < 0)
                {
                    using var path = new GraphicsPath();
                    path.AddString(text, font.FontFamily, (int)font.Style, font.Size * rect.Height / line, rect, format);
                    var ink = path.GetBounds();
                    var margin = (rect.Height - ink.Height) / 2f;
                    var dx = rect.Width - ink.Width < 2f * margin ? rect.X + (rect.Width - ink.Width) / 2f - ink.X
                        : Math.Min(Math.Max(0f, rect.Left + margin - ink.Left), rect.Right - margin - ink.Right);
                    using (var move = new Matrix()) { move.Translate(dx, rect.Y + margin - ink.Y); path.Transform(move); }
                    g.FillPath(brush, path);
                }
                else if (rect.Width <= 0 || rect.Height <= 0) g.DrawString(text, font, brush, rect.Location);
                else g.DrawString(text, font, brush, rect, format);
                return SizeF.Empty;
            });
        }

        /// <summary>The size of the text in scene units, laid into the bounds' width.</summary>
        public NSizeF MeasureText(NTextStyle style, string text, NRectangleF bounds)
        {
            if (string.IsNullOrEmpty(text)) return NSizeF.Empty;
            return InDeviceUnits(style ?? new NTextStyle(), (font, scale) =>
            {
                var size = _context.Graphics.MeasureString(text, font, bounds.Width > 0 ? (int)Math.Ceiling(bounds.Width * scale) : int.MaxValue);
                return new SizeF(size.Width / scale, size.Height / scale);
            });
        }

        /// <summary>
        /// Lays a text out in the device's units, where the program measures its texts: Mono rounds a text's lines to
        /// whole units of the world it is drawn in, so in the scene's millimetres a line of 3.4 mm took 4 mm and was cut
        /// by a box the program had sized to it. The action gets the font and the scene-to-device scale.
        /// </summary>
        private SizeF InDeviceUnits(NTextStyle style, Func<Font, float, SizeF> action)
        {
            var g = _context.Graphics;
            float scale;
            using (var transform = g.Transform) scale = transform.Elements[0] > 0 ? transform.Elements[0] : 1f;
            var state = g.Save();
            try
            {
                g.ScaleTransform(1f / scale, 1f / scale);
                using var font = CreateFont(style, scale);
                return action(font, scale);
            }
            finally
            {
                g.Restore(state);
            }
        }

        /// <summary>The font of the style; its size is in points, drawn in the scene's millimetres times the scale.</summary>
        private Font CreateFont(NTextStyle style, float scale)
        {
            var fontStyle = style.FontStyle ?? new NFontStyle();
            float size = fontStyle.EmSize.Value > 0 ? fontStyle.EmSize.Value : 9f;
            return new Font(fontStyle.Name ?? "Arial", size * 25.4f / 72f * scale, fontStyle.Style, GraphicsUnit.World);
        }
    }

    /// <summary>Paints backgrounds.</summary>
    public class NBackgroundStylePainter
    {
        private readonly NPaintContext _context;

        internal NBackgroundStylePainter(NPaintContext context)
        {
            _context = context;
        }

        public void PaintBackground(NBackgroundStyle style, NRectangleF bounds)
        {
            if (style?.FillStyle == null) return;
            using var brush = style.FillStyle.CreateBrush(bounds);
            _context.Graphics.FillRectangle(brush, bounds.ToRectangleF());
            if (style.FrameStyle?.Visible == true)
                using (var pen = new Pen(style.FrameStyle.InnerBorderColor, 0.2f)) _context.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }
    }

    /// <summary>Paints simple figures with fill and stroke styles.</summary>
    public class NGraphics
    {
        private readonly NPaintContext _context;

        public NGraphics(NPaintContext context)
        {
            _context = context;
        }

        /// <summary>The System.Drawing graphics painted on.</summary>
        public Graphics DeviceGraphics => _context.Graphics;

        public void PaintRectangle(NFillStyle fillStyle, NStrokeStyle strokeStyle, NRectangleF rect)
        {
            var r = rect.ToRectangleF();
            if (fillStyle != null)
                using (var brush = fillStyle.CreateBrush(r)) DeviceGraphics.FillRectangle(brush, r);
            if (strokeStyle != null)
                using (var pen = strokeStyle.CreatePen())
                    DeviceGraphics.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
        }
    }
}
