// Stand-in for the UI suite's light elements (Nevron.UI): items with an image and a (rich) text, buttons, captions and tooltips.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Net;
using System.Text.RegularExpressions;
using Nevron.GraphicsCore;

namespace Nevron.UI
{
    /// <summary>How the image of an item stands to its text.</summary>
    public enum ImageTextRelation
    {
        Overlay,
        ImageAboveText,
        TextAboveImage,
        ImageBeforeText,
        TextBeforeImage
    }

    public delegate void NHyperLinkEventHandler(object sender, NHyperLinkEventArgs e);

    /// <summary>The base of the suite's light elements: their inner spacing.</summary>
    public class NUIElement
    {
        public NPadding Padding { get; set; }
    }

    /// <summary>A light element with an identifier and a visibility.</summary>
    public class NUIFrameworkElement : NUIElement
    {
        private bool _visible = true;

        public int Id { get; set; }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                OnChanged();
            }
        }

        /// <summary>Raised when a property that shows on screen changes.</summary>
        internal event EventHandler Changed;

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A rectangle shape drawn behind an item (its glyph), with its rounded corners.</summary>
    public class NRectShape
    {
        public NRectShape(SmoothingMode smoothingMode, NSize size, NPadding padding, NColorTransform colorTransform, NFillStyle fillStyle,
            NStrokeStyle strokeStyle, int rounding, RoundingEdges roundingEdges)
        {
            SmoothingMode = smoothingMode;
            Size = size;
            Padding = padding;
            ColorTransform = colorTransform;
            FillStyle = fillStyle;
            StrokeStyle = strokeStyle;
            Rounding = rounding;
            RoundingEdges = roundingEdges;
        }

        public SmoothingMode SmoothingMode { get; }
        public NSize Size { get; }
        public NPadding Padding { get; }
        public NColorTransform ColorTransform { get; }
        public NFillStyle FillStyle { get; }
        public NStrokeStyle StrokeStyle { get; }
        public int Rounding { get; }
        public RoundingEdges RoundingEdges { get; }
    }

    /// <summary>How the text of an item is rendered.</summary>
    public class NUIItemStyle
    {
        public TextRenderMode TextRenderMode { get; set; }
        public TextRenderingHint TextRenderingHint { get; set; }
        public SmoothingMode TextSmoothingMode { get; set; }
        public NFillStyle TextFillStyle { get; set; }
        public NRectShape Glyph { get; set; }
        public NThemeFontInfo FontInfo { get; set; }
        /// <summary>Layout of the text: trimming, alignment and margins.</summary>
        public NRichTextFormat RichTextFormat { get; set; }
    }

    /// <summary>The font of a themed item: family name, size in points and style.</summary>
    public class NThemeFontInfo
    {
        public NThemeFontInfo(string name, float size, FontStyleEx style)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public string Name { get; }
        public float Size { get; }
        public FontStyleEx Style { get; }
    }

    /// <summary>
    /// An element with an image and a text. The text may hold links (&lt;a href="..."&gt;); they show as plain text, and a
    /// click on the element raises HyperLinkClick with the first link's target.
    /// </summary>
    public class NImageAndTextItem : NUIFrameworkElement
    {
        private static readonly Regex LinkPattern = new Regex("<a\\s+[^>]*href\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
        private static readonly Regex TagPattern = new Regex("<[^>]+>");
        private string _text = string.Empty;
        private Image _image;
        private ContentAlignment _contentAlign = ContentAlignment.MiddleLeft;

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                OnChanged();
            }
        }

        public Image Image
        {
            get => _image;
            set
            {
                _image = value;
                OnChanged();
            }
        }

        public ContentAlignment ContentAlign
        {
            get => _contentAlign;
            set
            {
                _contentAlign = value;
                OnChanged();
            }
        }

        public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleLeft;
        public ContentAlignment ImageAlign { get; set; } = ContentAlignment.MiddleLeft;
        public ImageTextRelation ImageTextRelation { get; set; } = ImageTextRelation.ImageBeforeText;

        /// <summary>The size the image is drawn at.</summary>
        public NSize ImageSize { get; set; } = new NSize(16, 16);
        public int ImageTextSpacing { get; set; }
        public AutoSizeMask AutoSizeMask { get; set; }
        public NPadding TextMargins { get; set; }
        public bool ClipText { get; set; } = true;
        public bool TreatAsOneEntity { get; set; } = true;
        public NUIItemStyle Style { get; } = new NUIItemStyle();

        /// <summary>The control that shows the item.</summary>
        public object Host { get; internal set; }

        public event NHyperLinkEventHandler HyperLinkClick;

        /// <summary>The text without its markup.</summary>
        internal string PlainText => WebUtility.HtmlDecode(TagPattern.Replace(_text, string.Empty));

        /// <summary>Raises HyperLinkClick for the first link of the text; false when the text has none.</summary>
        internal bool ClickLink()
        {
            var match = LinkPattern.Match(_text);
            if (!match.Success)
                return false;
            HyperLinkClick?.Invoke(this, new NHyperLinkEventArgs(match.Groups[1].Value));
            return true;
        }
    }

    /// <summary>An element that can be clicked.</summary>
    public class NButtonBaseElement : NImageAndTextItem
    {
        /// <summary>Raised when the button is clicked.</summary>
        internal event EventHandler Click;

        /// <summary>Clicks the button.</summary>
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A push button element.</summary>
    public class NPushButtonElement : NButtonBaseElement
    {
    }

    /// <summary>The caption of a window: its content and height.</summary>
    public class NCaptionElement : NUIFrameworkElement
    {
        public NImageAndTextItem Content { get; } = new NImageAndTextItem();

        public int Height { get; set; } = 24;
    }

    /// <summary>The tooltip of a control: a caption, a content and a footer, shown while the pointer rests on the control.</summary>
    public class NTooltipInfo
    {
        private static readonly ToolTip SharedToolTip = new ToolTip { ShowAlways = true };

        public bool CanDisplay { get; set; } = true;
        public string CaptionText { get; set; }
        public string ContentText { get; set; }
        public string FooterText { get; set; }
        public Image ContentImage { get; set; }
        public Image CaptionImage { get; set; }
        public Image FooterImage { get; set; }

        /// <summary>How long the tooltip stays, in milliseconds; a negative value keeps it while the pointer is on the control.</summary>
        public int VisibleDuration { get; set; } = 5000;

        public int InitialDelay { get; set; } = 500;

        /// <summary>Shows the tooltip whenever the pointer enters the control.</summary>
        internal void AttachTo(Control control)
        {
            control.MouseEnter += (_, _) =>
            {
                if (!CanDisplay || string.IsNullOrEmpty(ContentText) && string.IsNullOrEmpty(CaptionText))
                    return;
                SharedToolTip.InitialDelay = InitialDelay;
                SharedToolTip.AutoPopDelay = VisibleDuration < 0 ? short.MaxValue : VisibleDuration;
                SharedToolTip.ToolTipTitle = PlainText(CaptionText);
                SharedToolTip.SetToolTip(control, PlainLines(ContentText, FooterText));
            };
        }

        private static string PlainText(string text) => new NImageAndTextItem { Text = text }.PlainText;

        /// <summary>The texts that are set, as plain text a line each.</summary>
        internal static string PlainLines(params string[] texts) => PlainText(string.Join(Environment.NewLine, texts.Where(t => !string.IsNullOrWhiteSpace(t))));
    }

}
