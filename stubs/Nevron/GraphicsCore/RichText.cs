// Stand-in for the diagram library's rich text measuring and GDI device (Nevron.GraphicsCore).
using System.Drawing;
using System.Text.RegularExpressions;

namespace Nevron.GraphicsCore
{
    public enum LineTrimStyle { None, Character, Word, EllipsisCharacter, EllipsisWord }

    public enum ParagraphAlignment { Near, Center, Far, Justify }

    /// <summary>How a rich text is laid out: trimming, alignment, indents and spacings, in pixels.</summary>
    public class NRichTextFormat
    {
        public NRichTextFormat(LineTrimStyle lineTrimStyle, ParagraphAlignment alignment, int firstLineIndent, int leftIndent, int rightIndent, int topSpacing, int bottomSpacing, int lineSpacing, int paragraphSpacing)
        {
            LineTrimStyle = lineTrimStyle;
            Alignment = alignment;
            FirstLineIndent = firstLineIndent;
            LeftIndent = leftIndent;
            RightIndent = rightIndent;
            TopSpacing = topSpacing;
            BottomSpacing = bottomSpacing;
            LineSpacing = lineSpacing;
            ParagraphSpacing = paragraphSpacing;
        }

        public LineTrimStyle LineTrimStyle { get; set; }

        public ParagraphAlignment Alignment { get; set; }

        public int FirstLineIndent { get; set; }

        public int LeftIndent { get; set; }

        public int RightIndent { get; set; }

        public int TopSpacing { get; set; }

        public int BottomSpacing { get; set; }

        public int LineSpacing { get; set; }

        public int ParagraphSpacing { get; set; }
    }

    /// <summary>The resolution of a device, in dots per inch.</summary>
    public class NResolution
    {
        public NResolution(float dpiX, float dpiY)
        {
            DpiX = dpiX;
            DpiY = dpiY;
        }

        public float DpiX { get; }

        public float DpiY { get; }

        /// <summary>The resolution of the window's screen.</summary>
        public static NResolution FromWindowHandle(IntPtr handle)
        {
            using var graphics = Graphics.FromHwnd(handle);
            return new NResolution(graphics.DpiX, graphics.DpiY);
        }
    }

    /// <summary>A device that paints with GDI+ graphics at a resolution.</summary>
    public class N2DDeviceGDI : IDisposable
    {
        public N2DDeviceGDI(Graphics graphics, NResolution resolution)
        {
            Graphics = graphics;
            Resolution = resolution;
        }

        public Graphics Graphics { get; }

        public NResolution Resolution { get; }

        /// <summary>The graphics belongs to the caller, so nothing is released.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Measures rich texts: the markup is taken out and the plain text laid into the given width.</summary>
    public static class NTextRenderer
    {
        private static readonly Regex Tags = new Regex("<[^>]+>");

        public static NSize MeasureRichText(NPaintContext context, NRectangle bounds, string text, Nevron.UI.NUIItemStyle style)
        {
            var plain = System.Net.WebUtility.HtmlDecode(Tags.Replace((text ?? string.Empty).Replace("<br/>", "\n").Replace("<br>", "\n"), string.Empty));
            var graphics = context.Device?.Graphics ?? context.Graphics;
            var size = graphics.MeasureString(plain, SystemFonts.MessageBoxFont, Math.Max(bounds.Width, 1));
            return new NSize((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
        }
    }
}
