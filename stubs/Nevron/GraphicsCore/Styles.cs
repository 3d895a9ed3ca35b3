// Stand-in for the diagram library's fill, stroke, text, shadow and interactivity styles (Nevron.GraphicsCore).
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Nevron.GraphicsCore
{
    /// <summary>Base of the fill styles: each makes a brush for a rectangle.</summary>
    [Serializable]
    public abstract class NFillStyle : ICloneable
    {
        public virtual object Clone() => MemberwiseClone();

        /// <summary>Creates a brush that fills <paramref name="bounds"/>.</summary>
        public abstract Brush CreateBrush(RectangleF bounds);
    }

    /// <summary>Fills with one colour.</summary>
    [Serializable]
    public class NColorFillStyle : NFillStyle
    {
        public NColorFillStyle() : this(Color.White) { }

        public NColorFillStyle(Color color)
        {
            Color = color;
        }

        public NColorFillStyle(NArgbColor color) : this(color.ToColor()) { }

        public Color Color { get; set; }

        public override Brush CreateBrush(RectangleF bounds) => new SolidBrush(Color);
    }

    public enum GradientStyle { Horizontal, Vertical, DiagonalUp, DiagonalDown, DiagonalLeft, DiagonalRight, FromCenter }

    public enum GradientVariant { Direct, Reverse }

    /// <summary>Fills with a two-colour gradient.</summary>
    [Serializable]
    public class NGradientFillStyle : NFillStyle
    {
        public NGradientFillStyle(GradientStyle style, GradientVariant variant, Color beginColor, Color endColor)
        {
            GradientStyle = style;
            GradientVariant = variant;
            BeginColor = beginColor;
            EndColor = endColor;
        }

        public GradientStyle GradientStyle { get; set; }

        public GradientVariant GradientVariant { get; set; }

        public Color BeginColor { get; set; }

        public Color EndColor { get; set; }

        public override Brush CreateBrush(RectangleF bounds)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0) return new SolidBrush(BeginColor);
            // FromCenter falls to the default case here, so this stub draws it as a horizontal
            // linear gradient, whereas Nevron draws that style outward from the centre of the
            // area.
            float angle = GradientStyle switch
            {
                GradientStyle.Vertical => 90f,
                GradientStyle.DiagonalUp or GradientStyle.DiagonalRight => -45f,
                GradientStyle.DiagonalDown or GradientStyle.DiagonalLeft => 45f,
                _ => 0f
            };
            return GradientVariant == GradientVariant.Direct
                ? new LinearGradientBrush(bounds, BeginColor, EndColor, angle)
                : new LinearGradientBrush(bounds, EndColor, BeginColor, angle);
        }
    }

    public enum AGPointShape { Rectangle, Circle, FocusX, FocusY }

    /// <summary>A light point of an advanced gradient.</summary>
    [Serializable]
    public class NAdvancedGradientPoint
    {
        public NAdvancedGradientPoint(NArgbColor color, float x, float y, float intensity, float size, AGPointShape shape)
        {
            Color = color;
            X = x;
            Y = y;
            Intensity = intensity;
            Size = size;
            Shape = shape;
        }

        public NArgbColor Color { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Intensity { get; set; }

        public float Size { get; set; }

        public AGPointShape Shape { get; set; }
    }

    /// <summary>Fills with a background colour lit by gradient points; drawn plainly as a blend of the first point into the background.</summary>
    [Serializable]
    public class NAdvancedGradientFillStyle : NFillStyle
    {
        public NAdvancedGradientFillStyle(NArgbColor backgroundColor, NAdvancedGradientPoint[] points)
        {
            BackgroundColor = backgroundColor;
            Points = points ?? new NAdvancedGradientPoint[0];
        }

        public NArgbColor BackgroundColor { get; set; }

        public NAdvancedGradientPoint[] Points { get; }

        public override Brush CreateBrush(RectangleF bounds)
        {
            if (Points.Length == 0 || bounds.Width <= 0 || bounds.Height <= 0) return new SolidBrush(BackgroundColor);
            return new LinearGradientBrush(bounds, Points[0].Color, BackgroundColor, 0f);
        }
    }

    public enum MapLayout { Stretched, Centered, Tiled }

    /// <summary>How an image is laid into the filled area.</summary>
    [Serializable]
    public class NTextureMappingStyle
    {
        public MapLayout MapLayout { get; set; }
    }

    /// <summary>Fills with an image.</summary>
    [Serializable]
    public class NImageFillStyle : NFillStyle
    {
        public NImageFillStyle(Image image)
        {
            Image = image;
        }

        public Image Image { get; set; }

        public NTextureMappingStyle TextureMappingStyle { get; set; } = new NTextureMappingStyle();

        /// <summary>
        /// This stub ignores the bounds and the TextureMappingStyle and always tiles the image from
        /// the brush origin, while Nevron lays the image out by its MapLayout (stretched, centred
        /// or tiled).
        /// </summary>
        public override Brush CreateBrush(RectangleF bounds) => Image == null ? new SolidBrush(Color.Transparent) : new TextureBrush(Image);
    }

    /// <summary>A colour transformation applied to a fill.</summary>
    [Serializable]
    public class NColorTransform
    {
    }

    public enum LinePattern { Solid, Dash, Dot, DashDot, DashDotDot, Custom }

    /// <summary>How lines are stroked.</summary>
    [Serializable]
    public class NStrokeStyle : ICloneable
    {
        public NStrokeStyle() : this(1f, Color.Black) { }

        public NStrokeStyle(Color color) : this(1f, color) { }

        public NStrokeStyle(float width, Color color)
        {
            Width = new NLength(width);
            Color = color;
        }

        public NLength Width { get; set; }

        public Color Color { get; set; }

        public LinePattern Pattern { get; set; } = LinePattern.Solid;

        /// <summary>The 16-bit dash pattern used when the pattern is Custom: each set bit draws one unit.</summary>
        public int CustomPattern { get; set; }

        public DashCap DashCap { get; set; } = DashCap.Flat;

        public virtual object Clone() => MemberwiseClone();

        /// <summary>The width in scene millimetres: the width is in points.</summary>
        public float SceneWidth => Math.Max(0.1f, Width.Value * 25.4f / 72f);

        /// <summary>A pen of this style, as wide as the style says in the scene.</summary>
        public Pen CreatePen() => CreatePen(SceneWidth);

        /// <summary>A pen of this style with the given width.</summary>
        public Pen CreatePen(float width)
        {
            var pen = new Pen(Color, width) { DashCap = DashCap };
            switch (Pattern)
            {
                case LinePattern.Dash: pen.DashStyle = DashStyle.Dash; break;
                case LinePattern.Dot: pen.DashStyle = DashStyle.Dot; break;
                case LinePattern.DashDot: pen.DashStyle = DashStyle.DashDot; break;
                case LinePattern.DashDotDot: pen.DashStyle = DashStyle.DashDotDot; break;
                case LinePattern.Custom when CustomPattern != 0: pen.DashPattern = DashPatternOf(CustomPattern); break;
            }
            return pen;
        }

        private static float[] DashPatternOf(int pattern)
        {
            var result = new List<float>();
            bool on = true;
            int run = 0;
            for (int bit = 15; bit >= 0; bit--)
            {
                bool set = (pattern & (1 << bit)) != 0;
                if (set == on) run++;
                else
                {
                    result.Add(Math.Max(run, 1));
                    on = set;
                    run = 1;
                }
            }
            result.Add(Math.Max(run, 1));
            if (result.Count % 2 == 1) result.Add(1);
            return result.ToArray();
        }
    }

    [Flags]
    public enum FontStyleEx { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    /// <summary>The font of a text.</summary>
    [Serializable]
    public class NFontStyle : ICloneable
    {
        public NFontStyle() : this("Arial", 9f) { }

        public NFontStyle(string name, float emSize) : this(name, emSize, System.Drawing.FontStyle.Regular) { }

        public NFontStyle(string name, float emSize, System.Drawing.FontStyle style)
        {
            Name = name;
            EmSize = new NLength(emSize);
            Style = style;
        }

        public NFontStyle(Font font) : this(font.Name, font.SizeInPoints, font.Style) { }

        public string Name { get; set; }

        public NLength EmSize { get; set; }

        public System.Drawing.FontStyle Style { get; set; }

        public Font CreateFont() => new Font(Name, EmSize.Value > 0 ? EmSize.Value : 9f, Style);

        /// <summary>The font, its size brought to points by the converter.</summary>
        public Font CreateFont(NMeasurementUnitConverter converter)
        {
            var size = converter.ConvertY(EmSize.MeasurementUnit ?? NGraphicsUnit.Point, NGraphicsUnit.Point, EmSize.Value);
            return new Font(Name, size > 0 ? size : 9f, Style);
        }

        public virtual object Clone() => MemberwiseClone();
    }

    /// <summary>How text is aligned in its box.</summary>
    [Serializable]
    public class NStringFormatStyle : ICloneable
    {
        public NStringFormatStyle() { }

        public NStringFormatStyle(HorzAlign horzAlign, VertAlign vertAlign)
        {
            HorzAlign = horzAlign;
            VertAlign = vertAlign;
        }

        public HorzAlign HorzAlign { get; set; } = HorzAlign.Center;

        public VertAlign VertAlign { get; set; } = VertAlign.Center;

        public virtual object Clone() => MemberwiseClone();

        /// <summary>The System.Drawing string format with this alignment.</summary>
        public StringFormat CreateStringFormat() => new StringFormat
        {
            Alignment = HorzAlign == HorzAlign.Left ? StringAlignment.Near : HorzAlign == HorzAlign.Right ? StringAlignment.Far : StringAlignment.Center,
            LineAlignment = VertAlign == VertAlign.Top ? StringAlignment.Near : VertAlign == VertAlign.Bottom ? StringAlignment.Far : StringAlignment.Center
        };
    }

    /// <summary>The frame drawn around a box.</summary>
    [Serializable]
    public class NFrameStyle : ICloneable
    {
        public bool Visible { get; set; } = true;

        public Color InnerBorderColor { get; set; } = Color.Black;

        public virtual object Clone() => MemberwiseClone();
    }

    public enum BackplaneShape { Rectangle, Ellipse, RoundedRectangle }

    /// <summary>The box drawn behind a text.</summary>
    [Serializable]
    public class NBackplaneStyle : ICloneable
    {
        public bool Visible { get; set; }

        public BackplaneShape Shape { get; set; }

        public NFillStyle FillStyle { get; set; } = new NColorFillStyle(Color.White);

        public NFrameStyle StandardFrameStyle { get; set; } = new NFrameStyle();

        public virtual object Clone()
        {
            var clone = (NBackplaneStyle)MemberwiseClone();
            clone.FillStyle = (NFillStyle)FillStyle?.Clone();
            clone.StandardFrameStyle = (NFrameStyle)StandardFrameStyle?.Clone();
            return clone;
        }
    }

    /// <summary>How a text is drawn: font, colour, alignment, offset and backplane.</summary>
    [Serializable]
    public class NTextStyle : ICloneable
    {
        public NTextStyle() : this(new NFontStyle(), Color.Black) { }

        public NTextStyle(NFontStyle fontStyle) : this(fontStyle, Color.Black) { }

        public NTextStyle(NFontStyle fontStyle, Color color)
        {
            FontStyle = fontStyle;
            FillStyle = new NColorFillStyle(color);
        }

        public NTextStyle(Font font, Color color) : this(new NFontStyle(font), color) { }

        public NFontStyle FontStyle { get; set; }

        public NFillStyle FillStyle { get; set; }

        public NStringFormatStyle StringFormatStyle { get; set; } = new NStringFormatStyle();

        public NBackplaneStyle BackplaneStyle { get; set; } = new NBackplaneStyle();

        public NPointL Offset { get; set; }

        public virtual object Clone()
        {
            var clone = (NTextStyle)MemberwiseClone();
            clone.FontStyle = (NFontStyle)FontStyle?.Clone();
            clone.FillStyle = (NFillStyle)FillStyle?.Clone();
            clone.StringFormatStyle = (NStringFormatStyle)StringFormatStyle?.Clone();
            clone.BackplaneStyle = (NBackplaneStyle)BackplaneStyle?.Clone();
            return clone;
        }
    }

    public enum ShadowType { None, Solid, DropShadow }

    /// <summary>The shadow drawn under a shape.</summary>
    [Serializable]
    public class NShadowStyle : ICloneable
    {
        public NShadowStyle(ShadowType type, Color color, NPointL offset, float scale, NLength fadeLength)
        {
            Type = type;
            Color = color;
            Offset = offset;
            Scale = scale;
            FadeLength = fadeLength;
        }

        public ShadowType Type { get; set; }

        public Color Color { get; set; }

        public NPointL Offset { get; set; }

        public float Scale { get; set; }

        public NLength FadeLength { get; set; }

        public virtual object Clone() => MemberwiseClone();
    }

    /// <summary>The background of a document: a fill and a frame.</summary>
    [Serializable]
    public class NBackgroundStyle : ICloneable
    {
        public NFillStyle FillStyle { get; set; } = new NColorFillStyle(Color.White);

        public NFrameStyle FrameStyle { get; set; } = new NFrameStyle();

        public virtual object Clone() => MemberwiseClone();
    }

    public enum ArrowheadShape { None, Arrow, Circle, Triangle }

    /// <summary>The arrowhead drawn at an end of a line.</summary>
    [Serializable]
    public class NArrowheadStyle : ICloneable
    {
        public NArrowheadStyle(ArrowheadShape shape, string name, NSizeL size, NFillStyle fillStyle, NStrokeStyle strokeStyle)
        {
            Shape = shape;
            Name = name;
            Size = size;
            FillStyle = fillStyle;
            StrokeStyle = strokeStyle;
        }

        public ArrowheadShape Shape { get; set; }

        public string Name { get; set; }

        public NSizeL Size { get; set; }

        public NFillStyle FillStyle { get; set; }

        public NStrokeStyle StrokeStyle { get; set; }

        public virtual object Clone() => MemberwiseClone();
    }

    public enum CursorType { Default, Arrow, Cross, Hand, IBeam, Move, NoDrop, SizeAll, Wait }

    /// <summary>The cursor shown over an element.</summary>
    [Serializable]
    public class NCursorAttribute : ICloneable
    {
        [NonSerialized]
        private Cursor _cursor;

        public CursorType Type
        {
            get => _type;
            set
            {
                _type = value;
                _cursor = null;
            }
        }

        /// <summary>A cursor of its own; when set it wins over the type.</summary>
        public Cursor Cursor
        {
            get => _cursor ?? ToCursor();
            set => _cursor = value;
        }

        private CursorType _type;

        public virtual object Clone() => MemberwiseClone();

        /// <summary>The WinForms cursor of this type.</summary>
        public Cursor ToCursor() => _cursor ?? Type switch
        {
            CursorType.Cross => Cursors.Cross,
            CursorType.Hand => Cursors.Hand,
            CursorType.IBeam => Cursors.IBeam,
            CursorType.Move or CursorType.SizeAll => Cursors.SizeAll,
            CursorType.NoDrop => Cursors.No,
            CursorType.Wait => Cursors.WaitCursor,
            _ => Cursors.Default
        };
    }

    /// <summary>The tooltip and cursor of an element.</summary>
    [Serializable]
    public class NInteractivityStyle : ICloneable
    {
        public NInteractivityStyle() { }

        public NInteractivityStyle(string tooltip)
        {
            Tooltip = tooltip;
        }

        public NInteractivityStyle(string tooltip, CursorType cursor)
        {
            Tooltip = tooltip;
            Cursor.Type = cursor;
        }

        public string Tooltip { get; set; }

        public NCursorAttribute Cursor { get; set; } = new NCursorAttribute();

        public virtual object Clone()
        {
            var clone = (NInteractivityStyle)MemberwiseClone();
            clone.Cursor = (NCursorAttribute)Cursor.Clone();
            return clone;
        }
    }
}

namespace Nevron
{
    /// <summary>Horizontal alignment (the library's root namespace).</summary>
    public enum HorzAlign { Left, Center, Right }

    /// <summary>Vertical alignment (the library's root namespace).</summary>
    public enum VertAlign { Top, Center, Bottom }
}
