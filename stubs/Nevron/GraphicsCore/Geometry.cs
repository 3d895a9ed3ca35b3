// Stand-in for the diagram library's geometry value types (Nevron.GraphicsCore): points, sizes and rectangles over System.Drawing.
using System.Drawing;

namespace Nevron.GraphicsCore
{
    /// <summary>A point with float coordinates.</summary>
    [Serializable]
    public struct NPointF : IEquatable<NPointF>
    {
        public static readonly NPointF Empty = new NPointF(0f, 0f);

        public NPointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public NPointF(PointF point) : this(point.X, point.Y) { }

        public NPointF(NPointF point) : this(point.X, point.Y) { }

        public float X { get; set; }

        public float Y { get; set; }

        public bool IsEmpty => X == 0f && Y == 0f;

        public PointF ToPointF() => new PointF(X, Y);

        public Point ToPoint() => new Point((int)X, (int)Y);

        public NPointF Round() => new NPointF((float)Math.Round(X), (float)Math.Round(Y));

        public bool Equals(NPointF other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is NPointF other && Equals(other);

        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();

        public override string ToString() => "{X=" + X + ", Y=" + Y + "}";

        public static bool operator ==(NPointF a, NPointF b) => a.Equals(b);

        public static bool operator !=(NPointF a, NPointF b) => !a.Equals(b);

        public static implicit operator NPointF(PointF point) => new NPointF(point.X, point.Y);

        public static implicit operator PointF(NPointF point) => point.ToPointF();
    }

    /// <summary>A size with float extents.</summary>
    [Serializable]
    public struct NSizeF : IEquatable<NSizeF>
    {
        public static readonly NSizeF Empty = new NSizeF(0f, 0f);

        public NSizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public NSizeF(SizeF size) : this(size.Width, size.Height) { }

        public float Width { get; set; }

        public float Height { get; set; }

        public bool IsEmpty => Width == 0f && Height == 0f;

        public SizeF ToSizeF() => new SizeF(Width, Height);

        public bool Equals(NSizeF other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is NSizeF other && Equals(other);

        public override int GetHashCode() => Width.GetHashCode() * 397 ^ Height.GetHashCode();

        public static bool operator ==(NSizeF a, NSizeF b) => a.Equals(b);

        public static bool operator !=(NSizeF a, NSizeF b) => !a.Equals(b);

        public static implicit operator NSizeF(SizeF size) => new NSizeF(size.Width, size.Height);

        public static implicit operator SizeF(NSizeF size) => size.ToSizeF();
    }

    /// <summary>A rectangle with float coordinates.</summary>
    [Serializable]
    public struct NRectangleF : IEquatable<NRectangleF>
    {
        public static readonly NRectangleF Empty = new NRectangleF(0f, 0f, 0f, 0f);

        public NRectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public NRectangleF(NPointF location, NSizeF size) : this(location.X, location.Y, size.Width, size.Height) { }

        public NRectangleF(RectangleF rect) : this(rect.X, rect.Y, rect.Width, rect.Height) { }

        public NRectangleF(NRectangleF rect) : this(rect.X, rect.Y, rect.Width, rect.Height) { }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Left => X;

        public float Top => Y;

        public float Right => X + Width;

        public float Bottom => Y + Height;

        public NPointF Location
        {
            get => new NPointF(X, Y);
            set { X = value.X; Y = value.Y; }
        }

        public NSizeF Size
        {
            get => new NSizeF(Width, Height);
            set { Width = value.Width; Height = value.Height; }
        }

        public NPointF Center => new NPointF(X + Width / 2f, Y + Height / 2f);

        public NPointF LeftTop => new NPointF(X, Y);

        public NPointF RightTop => new NPointF(Right, Y);

        public NPointF RightBottom => new NPointF(Right, Bottom);

        public NPointF LeftBottom => new NPointF(X, Bottom);

        /// <summary>True when every coordinate differs by at most the tolerance.</summary>
        public bool EqualsWithTolerance(NRectangleF other, float tolerance) =>
            Math.Abs(X - other.X) <= tolerance && Math.Abs(Y - other.Y) <= tolerance && Math.Abs(Width - other.Width) <= tolerance && Math.Abs(Height - other.Height) <= tolerance;

        public bool IsEmpty => Width <= 0f || Height <= 0f;

        public RectangleF ToRectangleF() => new RectangleF(X, Y, Width, Height);

        public Rectangle ToRectangle() => Rectangle.Round(ToRectangleF());

        public bool Contains(NPointF point) => point.X >= X && point.X <= Right && point.Y >= Y && point.Y <= Bottom;

        public bool Contains(float x, float y) => Contains(new NPointF(x, y));

        public bool Contains(NRectangleF rect) => rect.X >= X && rect.Right <= Right && rect.Y >= Y && rect.Bottom <= Bottom;

        public bool IntersectsWith(NRectangleF rect) => rect.X <= Right && X <= rect.Right && rect.Y <= Bottom && Y <= rect.Bottom;

        public void Inflate(float dx, float dy)
        {
            X -= dx;
            Y -= dy;
            Width += 2 * dx;
            Height += 2 * dy;
        }

        public void Translate(float dx, float dy)
        {
            X += dx;
            Y += dy;
        }

        public static NRectangleF Union(NRectangleF a, NRectangleF b) => FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));

        public static NRectangleF Intersection(NRectangleF a, NRectangleF b)
        {
            float l = Math.Max(a.X, b.X), t = Math.Max(a.Y, b.Y), r = Math.Min(a.Right, b.Right), btm = Math.Min(a.Bottom, b.Bottom);
            return r >= l && btm >= t ? FromLTRB(l, t, r, btm) : Empty;
        }

        public static NRectangleF FromLTRB(float left, float top, float right, float bottom) => new NRectangleF(left, top, right - left, bottom - top);

        /// <summary>The smallest rectangle that holds every point.</summary>
        public static NRectangleF FromPoints(IEnumerable<NPointF> points)
        {
            var list = points.ToList();
            if (list.Count == 0) return Empty;
            return FromLTRB(list.Min(p => p.X), list.Min(p => p.Y), list.Max(p => p.X), list.Max(p => p.Y));
        }

        public bool Equals(NRectangleF other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is NRectangleF other && Equals(other);

        public override int GetHashCode() => Location.GetHashCode() * 397 ^ Size.GetHashCode();

        public override string ToString() => "{X=" + X + ", Y=" + Y + ", Width=" + Width + ", Height=" + Height + "}";

        public static bool operator ==(NRectangleF a, NRectangleF b) => a.Equals(b);

        public static bool operator !=(NRectangleF a, NRectangleF b) => !a.Equals(b);

        public static implicit operator NRectangleF(RectangleF rect) => new NRectangleF(rect);

        public static implicit operator RectangleF(NRectangleF rect) => rect.ToRectangleF();
    }

    /// <summary>A size with integer extents.</summary>
    [Serializable]
    public struct NSize
    {
        public NSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public Size ToSize() => new Size(Width, Height);

        public static implicit operator Size(NSize size) => size.ToSize();

        public static implicit operator NSize(Size size) => new NSize(size.Width, size.Height);
    }

    /// <summary>A point whose coordinates are lengths.</summary>
    [Serializable]
    public struct NPointL
    {
        public NPointL(float x, float y) : this(new NLength(x), new NLength(y)) { }

        public NPointL(NLength x, NLength y)
        {
            X = x;
            Y = y;
        }

        public NLength X { get; set; }

        public NLength Y { get; set; }
    }

    /// <summary>A length, in points unless a unit is given.</summary>
    [Serializable]
    public struct NLength
    {
        public NLength(float value) : this(value, NGraphicsUnit.Point) { }

        public NLength(float value, NGraphicsUnit unit)
        {
            Value = value;
            MeasurementUnit = unit;
        }

        public float Value { get; set; }

        public NGraphicsUnit MeasurementUnit { get; set; }

        public static implicit operator NLength(float value) => new NLength(value);
    }

    /// <summary>A size whose extents are lengths.</summary>
    [Serializable]
    public struct NSizeL
    {
        public NSizeL(float width, float height)
        {
            Width = new NLength(width);
            Height = new NLength(height);
        }

        public NLength Width { get; set; }

        public NLength Height { get; set; }
    }

    /// <summary>A rectangle with integer coordinates.</summary>
    [Serializable]
    public struct NRectangle
    {
        public NRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public static implicit operator Rectangle(NRectangle rect) => new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
    }

    /// <summary>Margins around a box.</summary>
    [Serializable]
    public struct NMargins
    {
        public NMargins(float all) : this(all, all, all, all) { }

        public NMargins(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Right { get; set; }

        public float Top { get; set; }

        public float Bottom { get; set; }
    }

    /// <summary>An affine 2D transformation.</summary>
    [Serializable]
    public class NMatrix2DF
    {
        public NMatrix2DF() : this(1f, 0f, 0f, 1f, 0f, 0f) { }

        public NMatrix2DF(float m11, float m12, float m21, float m22, float dx, float dy)
        {
            M11 = m11; M12 = m12; M21 = m21; M22 = m22; DX = dx; DY = dy;
        }

        public float M11 { get; set; }

        public float M12 { get; set; }

        public float M21 { get; set; }

        public float M22 { get; set; }

        public float DX { get; set; }

        public float DY { get; set; }

        public NPointF TransformPoint(NPointF p) => new NPointF(p.X * M11 + p.Y * M21 + DX, p.X * M12 + p.Y * M22 + DY);

        public void Translate(float dx, float dy)
        {
            DX += dx * M11 + dy * M21;
            DY += dx * M12 + dy * M22;
        }

        public void Scale(float sx, float sy)
        {
            M11 *= sx; M12 *= sx; M21 *= sy; M22 *= sy;
        }

        /// <summary>The bounds of the transformed rectangle.</summary>
        public NRectangleF TransformBounds(NRectangleF rect)
        {
            // In this stub only the left-top and right-bottom corners are mapped. A rotating or
            // skewing matrix therefore gives other bounds than the library's, which bound all four
            // transformed corners. With scale and translation alone, the two results agree.
            var a = TransformPoint(rect.Location);
            var b = TransformPoint(new NPointF(rect.Right, rect.Bottom));
            return NRectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        /// <summary>The inverse transformation.</summary>
        public NMatrix2DF Invert()
        {
            float det = M11 * M22 - M12 * M21;
            if (det == 0f) return new NMatrix2DF();
            float i11 = M22 / det, i12 = -M12 / det, i21 = -M21 / det, i22 = M11 / det;
            return new NMatrix2DF(i11, i12, i21, i22, -(DX * i11 + DY * i21), -(DX * i12 + DY * i22));
        }

        public NPointF InvertPoint(NPointF p) => Invert().TransformPoint(p);

        public NRectangleF InvertRect(NRectangleF rect) => Invert().TransformBounds(rect);

        public System.Drawing.Drawing2D.Matrix ToMatrix() => new System.Drawing.Drawing2D.Matrix(M11, M12, M21, M22, DX, DY);
    }

    /// <summary>A colour with alpha, red, green and blue parts.</summary>
    [Serializable]
    public struct NArgbColor
    {
        public NArgbColor(Color color) : this(color.A, color.R, color.G, color.B) { }

        public NArgbColor(byte r, byte g, byte b) : this(255, r, g, b) { }

        public NArgbColor(byte a, byte r, byte g, byte b)
        {
            A = a; R = r; G = g; B = b;
        }

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public Color ToColor() => Color.FromArgb(A, R, G, B);

        public static implicit operator Color(NArgbColor color) => color.ToColor();

        public static implicit operator NArgbColor(Color color) => new NArgbColor(color);
    }
}
