/*
 * Saves an EllipsisTextPrimitive as a nested text record plus a style sheet name. CreatePrimitive
 * rebuilds its text, bounds, name, text style and style sheet name.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class EllipseTextPrimitiveStoreModel : BasePrimitiveStoreModel
{
   public TextPrimitiveStoreModel TextModel { get; init; } = null!;

   public string? StyleSheetName { get; init; }

   public override int Discriminator => 7;

   public EllipseTextPrimitiveStoreModel()
   {
   }

   /// <summary>
   /// An EllipsisTextPrimitive is accepted by TextPrimitiveStoreModel.From, so its text, bounds and
   /// text style go into the nested record. The style sheet name is kept separately.
   /// </summary>
   internal static EllipseTextPrimitiveStoreModel From(EllipsisTextPrimitive p) => new()
   {
      TextModel = TextPrimitiveStoreModel.From(p),
      StyleSheetName = p.StyleSheetName
   };

   /// <summary>
   /// A record saved without a text style gets no local text style.
   /// </summary>
   public EllipsisTextPrimitive CreatePrimitive()
   {
      // Unlike TextPrimitiveStoreModel.CreatePrimitive, this always assigns a new NStyle, so Style
      // is never null here. When no text style was saved, only TextStyle is null.
      var result = new EllipsisTextPrimitive(TextModel.Text,
         new NRectangleF(TextModel.X, TextModel.Y, TextModel.Width, TextModel.Height))
      {
         Name = TextModel.Name,
         Style = new NStyle { TextStyle = TextModel.TextStyleModel?.CreateTextStyle() },
         StyleSheetName = StyleSheetName
      };
      return result;
   }
}
