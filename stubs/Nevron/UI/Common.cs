// Stand-in for the UI suite's shared values and event arguments (Nevron.UI).
using System.ComponentModel;

namespace Nevron.UI
{
    /// <summary>How the colours of a palette are blended when a surface is filled.</summary>
    public enum BlendStyle
    {
        Solid,
        Horizontal,
        Gel,
        Additive,
        Overlay,
        LinearReflectionBlend,
        ActualColors,
        Office2007,
        Office2010
    }

    /// <summary>The look of a control's border.</summary>
    public enum BorderStyle3D
    {
        None,
        Flat,
        FlatThin,
        FixedSingle,
        Single,
        Lowered
    }

    /// <summary>The corners of a rounded shape that are rounded.</summary>
    [Flags]
    public enum RoundingEdges
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 4,
        BottomLeft = 8,
        AllCorners = 15,
        All = 15
    }

    /// <summary>How texts are rendered.</summary>
    public enum TextRenderMode
    {
        Native,
        SingleBitPerPixelGridFit,
        GdiClearType
    }

    /// <summary>The dimensions of an item that follow its content.</summary>
    [Flags]
    public enum AutoSizeMask
    {
        None = 0,
        Width = 1,
        Height = 2,
        HeightOnly = Height
    }

    /// <summary>Inner spacing of an item, one value a side.</summary>
    public struct NPadding
    {
        public NPadding(int all)
            : this(all, all, all, all)
        {
        }

        public NPadding(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        /// <summary>The common value of the four sides (-1 when they differ); setting it sets all four.</summary>
        public int All
        {
            get => Left == Top && Top == Right && Right == Bottom ? Left : -1;
            set => Left = Top = Right = Bottom = value;
        }

        /// <summary>The left and right spacing together.</summary>
        public int Width => Left + Right;

        /// <summary>The top and bottom spacing together.</summary>
        public int Height => Top + Bottom;

        /// <summary>The same spacing as a Windows Forms padding.</summary>
        internal Padding ToPadding() => new Padding(Left, Top, Right, Bottom);
    }

    /// <summary>Arguments of a click on a hyperlink inside a rich text.</summary>
    public class NHyperLinkEventArgs : EventArgs
    {
        public NHyperLinkEventArgs(string url)
        {
            Url = url;
        }

        /// <summary>The target of the link.</summary>
        public string Url { get; }
    }

    /// <summary>Arguments of an action that a handler may cancel.</summary>
    public class NCancelEventArgs : CancelEventArgs
    {
    }
}
