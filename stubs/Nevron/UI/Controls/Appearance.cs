// Stand-in for the UI suite's appearance settings (palettes, fills, outlines, borders, button and list settings) in Nevron.UI.WinForm.Controls.
using System.Drawing;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>The predefined colour schemes of a palette.</summary>
    public enum ColorScheme
    {
        System,
        WindowsDefault,
        Custom,
        CustomPalette,
        Blue,
        Cool,
        White,
        WhiteMetal,
        AquaBrightNoBorder,
        LunaBlue,
        OfficeLuna,
        Office2007Blue
    }

    /// <summary>How a control takes its palette from its parent.</summary>
    public enum PaletteInheritance
    {
        None,
        Always
    }

    /// <summary>How a surface is filled.</summary>
    public enum FillStyle
    {
        Solid,
        SolidFill,
        Color,
        ColorOnly,
        Gradient,
        Flat,
        VerticalGlass,
        Transparent
    }

    /// <summary>How a bar paints its background.</summary>
    public enum BackgroundType
    {
        None,
        Solid,
        BlendParent
    }

    /// <summary>
    /// The colours of a control. The stand-in keeps the values it is given; the window colour is used as the back colour of the
    /// controls that own the palette.
    /// </summary>
    public class NPalette
    {
        public ColorScheme BaseScheme { get; set; } = ColorScheme.WindowsDefault;
        public ColorScheme Scheme { get; set; } = ColorScheme.WindowsDefault;
        public BlendStyle BlendStyle { get; set; } = BlendStyle.Office2007;
        public Color Window { get; set; } = SystemColors.Window;
        public Color ControlText { get; set; } = SystemColors.ControlText;
        public Color ControlDark { get; set; } = SystemColors.ControlDark;
        public NColorTable ColorTable { get; } = new NColorTable();

        /// <summary>Takes the values of another palette.</summary>
        public void Copy(NPalette palette)
        {
            BaseScheme = palette.BaseScheme;
            Scheme = palette.Scheme;
            BlendStyle = palette.BlendStyle;
            Window = palette.Window;
            ControlText = palette.ControlText;
            ControlDark = palette.ControlDark;
        }
    }

    /// <summary>The colours a palette derives for its parts.</summary>
    public class NColorTable
    {
        public Color Highlight { get; set; } = SystemColors.Highlight;
    }

    /// <summary>Whether a part of a control is drawn.</summary>
    public class NRenderInfo
    {
        public bool Draw { get; set; } = true;
    }

    /// <summary>A control with a fill and an outline.</summary>
    public interface NDecorator
    {
        NFillInfo FillInfo { get; }
        NStrokeInfo StrokeInfo { get; }
    }

    /// <summary>A control with a fill, an outline and a shadow.</summary>
    public interface NShadowDecorator : NDecorator
    {
        NShadowInfo ShadowInfo { get; }
    }

    /// <summary>How a surface of a control is filled.</summary>
    public class NFillInfo : NRenderInfo
    {
        public FillStyle FillStyle { get; set; } = FillStyle.Solid;
        public Color Color { get; set; } = Color.Empty;
    }

    /// <summary>Whether a control casts a shadow.</summary>
    public class NShadowInfo : NRenderInfo
    {
        public NShadowInfo()
        {
            Draw = false;
        }
    }

    /// <summary>The outline of a control.</summary>
    public class NStrokeInfo : NRenderInfo
    {
        public int Rounding { get; set; }
    }

    /// <summary>The border of a control.</summary>
    public class NBorder
    {
        public BorderStyle3D Style { get; set; } = BorderStyle3D.FlatThin;
    }

    /// <summary>Settings of the button part of a control.</summary>
    public class NButtonProperties
    {
        public int BorderOffset { get; set; }
        public bool ShowFocusRect { get; set; } = true;
        public Size ImageSize { get; set; } = new Size(16, 16);
        public NTooltipInfo TooltipInfo { get; } = new NTooltipInfo();
    }

    /// <summary>Settings of the drop-down list of a combo box.</summary>
    public class NListProperties
    {
        public bool ColumnOnLeft { get; set; } = true;
    }
}
