/*
 * Saves an NTextStyle as alignment, offset, font and ARGB color values, with enums held as ints.
 * CreateTextStyle rebuilds a new NTextStyle from them.
 */
using Nevron;
using Nevron.GraphicsCore;
using System;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class TextStyleStoreModel
{
   public int HorzAlign { get; init; }

   public int VertAlign { get; init; }

   public PointF TextOffset { get; init; }

   public string FontName { get; init; } = null!;

   public float FontSize { get; init; }

   public int FontStyle { get; init; }

   /// <summary>
   /// ARGB value. It is black when the source fill is missing or is not a solid color fill.
   /// </summary>
   public int TextColor { get; init; }


   internal static TextStyleStoreModel From(NTextStyle textStyle)
   {
      if(textStyle is null)
      {
         // Callers must pass a style. TextPrimitiveStoreModel.From checks for null before calling.
         throw new ArgumentNullException(nameof(textStyle));
      }

      return new TextStyleStoreModel()
      {
         HorzAlign = (int)textStyle.StringFormatStyle.HorzAlign,
         VertAlign = (int)textStyle.StringFormatStyle.VertAlign!,
         TextOffset = new PointF(textStyle.Offset.X.Value, textStyle.Offset.Y.Value),
         FontSize = textStyle.FontStyle.EmSize.Value,
         TextColor = (textStyle.FillStyle as NColorFillStyle)?.Color.ToArgb() ?? System.Drawing.Color.Black.ToArgb(), // Цвет не задан - черный
         FontName = textStyle.FontStyle.Name,
         FontStyle = (int)textStyle.FontStyle.Style,
      };
   }

   public NTextStyle CreateTextStyle()
   {
      var result = new NTextStyle(
         new NFontStyle(FontName, FontSize, (System.Drawing.FontStyle)Enum.ToObject(typeof(System.Drawing.FontStyle), FontStyle)),
         System.Drawing.Color.FromArgb(TextColor))
      {
         // The nested initializer sets alignment on the StringFormatStyle the constructor already
         // created. It does not assign a new object.
         StringFormatStyle =
         {
            HorzAlign = (Nevron.HorzAlign)Enum.ToObject(typeof(Nevron.HorzAlign), HorzAlign),
            VertAlign = (Nevron.VertAlign)Enum.ToObject(typeof(Nevron.VertAlign), VertAlign)
         }
      };

      var t = TextOffset;
      // The offset is applied after construction, from the stored X and Y.
      result.Offset = new NPointL(t.X, t.Y);
      return result;
   }
}
