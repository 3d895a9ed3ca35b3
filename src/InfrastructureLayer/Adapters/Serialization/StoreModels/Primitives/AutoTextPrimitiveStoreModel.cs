/*
 * Saves an AutoTextPrimitive as a nested text record and rebuilds it from that record. From hands
 * the primitive to TextPrimitiveStoreModel.From. CreatePrimitive rebuilds the primitive from the
 * nested record's text, bounds and name.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class AutoTextPrimitiveStoreModel : BasePrimitiveStoreModel
{
   /// <summary>
   /// Holds the text, name, bounds and optional text style. From always sets it.
   /// </summary>
   public TextPrimitiveStoreModel TextModel { get; init; } = null!;

   public override int Discriminator => 5;

   public AutoTextPrimitiveStoreModel()
   {
   }

   internal static AutoTextPrimitiveStoreModel From(AutoTextPrimitive p) => new()
   {
      TextModel = TextPrimitiveStoreModel.From(p),
   };

   public AutoTextPrimitive CreatePrimitive() =>
      new AutoTextPrimitive(TextModel.Text, new NRectangleF(TextModel.X, TextModel.Y, TextModel.Width, TextModel.Height))
      { Name = TextModel.Name };
}
