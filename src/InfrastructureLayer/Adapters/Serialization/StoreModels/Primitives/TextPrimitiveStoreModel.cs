/*
 * Saves an NTextPrimitive's text, name, bounds and optional text style. Other text store models
 * reuse it through From. CreatePrimitive rebuilds a plain NTextPrimitive.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class TextPrimitiveStoreModel : BasePrimitiveStoreModel
{
   public string Text { get; init; } = null!;

   public string Name { get; init; } = null!;

   public float X { get; init; }

   public float Y { get; init; }

   public float Width { get; init; }

   public float Height { get; init; }

   /// <summary>
   /// Null when the source had no style or no text style.
   /// </summary>
   public TextStyleStoreModel? TextStyleModel { get; init; }

   public override int Discriminator => 2;

   public TextPrimitiveStoreModel()
   {
   }

   internal static TextPrimitiveStoreModel From(NTextPrimitive p)
   {
      // Style may be null. The null check below keeps TextStyleStoreModel.From, which throws on
      // null, from being called.
      var textStyle = p.Style?.TextStyle;
      return new TextPrimitiveStoreModel()
      {
         Text = p.Text,
         Name = p.Name,
         X = p.Location.X,
         Y = p.Location.Y,
         Width = p.Width,
         Height = p.Height,
         TextStyleModel = textStyle != null ? TextStyleStoreModel.From(textStyle) : null,
      };
   }

   public NTextPrimitive CreatePrimitive()
   {
      // When no text style was saved, Style is set to null rather than to an empty NStyle.
      return new NTextPrimitive(Text, X, Y, Width, Height) { Name = Name, Style = TextStyleModel != null ? new NStyle { TextStyle = TextStyleModel.CreateTextStyle() } : null };
   }
}
