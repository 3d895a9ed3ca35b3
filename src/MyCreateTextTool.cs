/*
 * Extends the diagram library's text-creation tool so each new text shape gets a default caption,
 * a transparent rectangular backplane and black text. A PropertyCommentShape is attached as the
 * shape's Tag. That nested class exposes alignment, backplane, colours, alpha and font to a
 * property grid, and each setter stores its wrapper and immediately writes the matching style onto
 * the parent shape. When the left or right mouse button is released, the tool unchecks the main
 * form's create-text menu item and raises CreatedTextShape before the base handling runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.TypeConverters;

// Ignore Spelling: Obsolete

namespace ProgramRelayFBD
{
    public sealed class MyCreateTextTool : NCreateTextTool
    {
        #region Events
        public event EventHandler CreatedTextShape;
        #endregion

        #region Overrides

        protected override INDiagramElement CreateElement(bool preview)
        {
            // The base result is cast straight to NTextShape, so it must be a text shape or null;
            // preview elements get the same styling because preview is not checked.
            NTextShape myElement = (NTextShape)base.CreateElement(preview);
            if (myElement!= null)
            {
                myElement.RouteObstacleType = RouteObstacleType.RectangleObstacle;

                myElement.Text = Properties.Resources.String193;
                // A new NTextStyle replaces the existing one. The backplane is visible but filled
                // with transparent colour, so no fill shows until Background or AlphaBackground
                // change it. The NColorFillStyle objects set here are what the property setters
                // later cast to.
                myElement.Style.TextStyle = new NTextStyle()
                {
                    BackplaneStyle =
                    {
                        FillStyle = new NColorFillStyle(Color.Transparent),	//Background fill
                        Visible = true,										//Backplane visibility
                        Shape = BackplaneShape.Rectangle					//Backplane shape
                    },
                    FillStyle = new NColorFillStyle(Color.Black)			//Font color
                };

                // This must follow the styling above, because the constructor copies font, colours
                // and alpha from the current style into its wrappers.
                PropertyCommentShape properties = new PropertyCommentShape(myElement);
                myElement.Tag = properties;
            }
            return myElement;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            // Other buttons go straight to the base without unchecking the menu or raising the
            // event.
            if(e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
            {
                // This goes through the static Program.MainForm, so a main form must exist when a
                // text shape is placed.
                Program.MainForm.menuCreateText.SetChecked(false);

                EventHandler handler = CreatedTextShape;
                if (handler != null) handler(this, EventArgs.Empty);
            }

            return base.ProcessMouseUp(e);
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// The class is serializable, and OnDeserialized below runs once an instance has been
        /// restored.
        /// </summary>
        [Serializable]
        public class PropertyCommentShape : PropertyBase
        {
            /// <summary>
            /// Each member corresponds to one horizontal and vertical pair in SetTextAlign.
            /// </summary>
            public enum TextAlignment
            {
                [MyDescription("String178")]
                LeftTop = 0,
                [MyDescription("String179")]
                LeftBottom = 1,
                [MyDescription("String180")]
                RightTop = 2,
                [MyDescription("String181")]
                RightBottom= 3,
                [MyDescription("String182")]
                Center = 4,
            }

            #region Fields
            /// <summary>
            /// Every setter writes to this shape. It stays null after the parameterless
            /// constructor, so it must be assigned before setters or OnPropertyChanged run.
            /// </summary>
            private NTextShape parent;
            private ValuePropertyColor
                colorBorder,
                background,
                colorText;
            private ValuePropertyFont fontText;
            private ValueProperty alphaBackground;
            /// <summary>
            /// This starts at Center and is never read back from the shape, so it reports Center
            /// until TextAlign is set, whatever the shape's actual alignment.
            /// </summary>
            private TextAlignment textAlign = TextAlignment.Center;
            #endregion

            #region Properties
            [Browsable(false)]
            public NTextShape Parent
            {
                get { return parent; }
                set { parent = value; }
            }

            [MyCategory("String183")]
            [MyDisplayName("String184")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            public TextAlignment TextAlign
            {
                get { return textAlign; }
                set 
                { 
                    textAlign = value;
                    SetTextAlign(value);
                }
            }

            /// <summary>
            /// Each ShouldSerialize method that returns false makes the property grid and designers
            /// treat the value as never changed from its default, so it is not shown in bold or
            /// written by designer serialization.
            /// </summary>
            private bool ShouldSerializeTextAlign() { return false; }

            [MyCategory("String185")]
            [MyDisplayName("String186")]
            [TypeConverter(typeof(BooleanTypeConverter))]
            public bool IsBackplane
            {
                // Unlike the other properties, this one reads and writes the backplane visibility
                // directly on the shape and keeps no stored copy.
                get { return parent.Style.TextStyle.BackplaneStyle.Visible; }
                set
                {
                    parent.Style.TextStyle.BackplaneStyle.Visible = value;
                }
            }

            private bool ShouldSerializeIsBackplane() { return false; }

            [MyCategory("String185")]
            [MyDisplayName("String187")]
            [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
            public ValuePropertyColor ColorBorder 
            {
                get { return colorBorder; }
                set 
                {
                    colorBorder = value;
                    // value.Value must hold a Color or the cast throws. Only the inner border
                    // colour of the standard frame changes.
                    parent.Style.TextStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor = (Color)value.Value;
                }
            }

            private bool ShouldSerializeColorBorder() { return false; }

            [MyCategory("String185")]
            [MyDisplayName("String188")]
            [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
            public ValuePropertyColor Background
            {
                get { return background; }
                set
                {
                    // The alpha comes from AlphaBackground and the RGB from the new colour; for
                    // example, alpha 128 with red gives a half-transparent red fill.
                    background = value;
                    (parent.Style.TextStyle.BackplaneStyle.FillStyle as NColorFillStyle).Color =
                        Color.FromArgb(Convert.ToByte(AlphaBackground.Value), (Color)value.Value);
                        
                }
            }

            private bool ShouldSerializeBackground() { return false; }

            [MyCategory("String185")]
            [MyDisplayName("String189")]
            [MyDescription("String190")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValueProperty AlphaBackground
            {
                get { return alphaBackground; }
                set 
                { 
                    // This mirrors Background: the new alpha is combined with the stored
                    // background RGB, so the two setters keep one fill colour in sync.
                    // Convert.ToByte throws for values outside 0 to 255.
                    alphaBackground = value;
                    (parent.Style.TextStyle.BackplaneStyle.FillStyle as NColorFillStyle).Color =
                        Color.FromArgb(Convert.ToByte(value.Value), (Color)Background.Value);
                }
            }

            private bool ShouldSerializeAlphaBackground() { return false; }

            [MyCategory("String183")]
            [MyDisplayName("String191")]
            [Editor(typeof(FontEditor), typeof(UITypeEditor))]
            public ValuePropertyFont FontText
            {
                get { return fontText; }
                set
                {
                    fontText = value;
                    // The wrapped value must be a FontValue. A new NFontStyle built from its name,
                    // size and style replaces the old font style entirely.
                    DomainLayer.ValueObjects.FontValue font = (DomainLayer.ValueObjects.FontValue)value.Value;
                    parent.Style.TextStyle.FontStyle =
                        new NFontStyle(font.Name, font.Size, font.Style);
                }
            }

            private bool ShouldSerializeFontText() { return false; }

            [MyCategory("String183")]
            [MyDisplayName("String192")]
            [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
            public ValuePropertyColor ColorText
            {
                get { return colorText; }
                set 
                {
                    // This relies on the text fill still being the NColorFillStyle that
                    // CreateElement assigned.
                    colorText = value;
                    (parent.Style.TextStyle.FillStyle  as NColorFillStyle).Color = (Color)value.Value;
                }
            }

            private bool ShouldSerializeColorText() { return false; }
            #endregion

            #region Methods
            [Obsolete("Устаревшее. Больше не используется.")]
            private void AlphaBackground_ValueChanged(object source, EventArgs args)
            {
            }

            /// <summary>
            /// A value outside the five members matches no case and leaves the current alignment
            /// unchanged.
            /// </summary>
            private void SetTextAlign(TextAlignment align)
            {
                switch (align)
                {
                    case TextAlignment.LeftTop:
                        parent.Style.TextStyle.StringFormatStyle.HorzAlign = Nevron.HorzAlign.Left;
                        parent.Style.TextStyle.StringFormatStyle.VertAlign = Nevron.VertAlign.Top;
                        break;
                    case TextAlignment.LeftBottom:
                        parent.Style.TextStyle.StringFormatStyle.HorzAlign = Nevron.HorzAlign.Left;
                        parent.Style.TextStyle.StringFormatStyle.VertAlign = Nevron.VertAlign.Bottom;
                        break;
                    case TextAlignment.RightTop:
                        parent.Style.TextStyle.StringFormatStyle.HorzAlign = Nevron.HorzAlign.Right;
                        parent.Style.TextStyle.StringFormatStyle.VertAlign = Nevron.VertAlign.Top;
                        break;
                    case TextAlignment.RightBottom:
                        parent.Style.TextStyle.StringFormatStyle.HorzAlign = Nevron.HorzAlign.Right;
                        parent.Style.TextStyle.StringFormatStyle.VertAlign = Nevron.VertAlign.Bottom;
                        break;
                    case TextAlignment.Center:
                        parent.Style.TextStyle.StringFormatStyle.HorzAlign = Nevron.HorzAlign.Center;
                        parent.Style.TextStyle.StringFormatStyle.VertAlign = Nevron.VertAlign.Center;
                        break;
                }
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext sc)
            {
                // alphaBackground must have been restored as non-null, or this call throws.
                alphaBackground.Event.Release();
            }
            #endregion

            #region Constructors
            /// <summary>
            /// Chains to the parameterless constructor, then seeds every wrapper from the shape's
            /// current style, so the grid opens with the shape's real values.
            /// </summary>
            public PropertyCommentShape(NTextShape parent) : this()
            {
                this.parent= parent;
                // The font style is set to Regular whatever the shape's current style is; the size
                // comes from EmSize.Value.
                fontText = new ValuePropertyFont(new DomainLayer.ValueObjects.FontValue(
                    parent.Style.TextStyle.FontStyle.Name,
                    parent.Style.TextStyle.FontStyle.EmSize.Value,
                    FontStyle.Regular));
                colorBorder = new ValuePropertyColor(parent.Style.TextStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor);
                background = new ValuePropertyColor((parent.Style.TextStyle.BackplaneStyle.FillStyle as NColorFillStyle).Color);
                colorText = new ValuePropertyColor((parent.Style.TextStyle.FillStyle as NColorFillStyle).Color);
                // For the transparent fill set in CreateElement, the starting alpha is 0, within
                // the 0 to 255 range given here.
                alphaBackground = new ValueProperty(
                    (parent.Style.TextStyle.BackplaneStyle.FillStyle as NColorFillStyle).Color.A,
                    (byte)0,
                    (byte)255);
            }

            public PropertyCommentShape()
            { }
            #endregion

            public override void OnPropertyChanged(IFormView mainForm)
            {
                base.OnPropertyChanged(mainForm);
                // After the base handling, every view of the parent's drawing is redrawn so that
                // style changes from the setters become visible.
                parent.Drawing.RefreshAllViews();
            }

            /// <summary>
            /// Wrappers are copied through their own Clone so the copy does not share them. Fields
            /// are assigned directly rather than through the setters, so no shape style is touched,
            /// and parent is left as base.Clone produced it.
            /// </summary>
            public override object Clone()
            {
                PropertyCommentShape obj = base.Clone() as PropertyCommentShape;
                obj.textAlign = textAlign;
                obj.colorBorder = colorBorder.Clone() as ValuePropertyColor;
                obj.background = background.Clone() as ValuePropertyColor;
                obj.fontText = fontText.Clone() as ValuePropertyFont;
                obj.colorText = colorText.Clone() as ValuePropertyColor;
                obj.alphaBackground = alphaBackground.Clone() as ValueProperty;

                return obj;
            }
        }
        #endregion
    }
}
