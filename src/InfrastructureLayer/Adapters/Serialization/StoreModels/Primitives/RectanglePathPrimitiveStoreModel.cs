/*
 * Saves an NRectanglePath as its location, width, height and style sheet name, and rebuilds the
 * rectangle from those values.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class RectanglePathPrimitiveStoreModel : BasePrimitiveStoreModel
{
   public float X { get; init; }

   public float Y { get; init; }

   public float Width { get; init; }

   public float Height { get; init; }

   public string? StyleSheetName { get; init; }

   public override int Discriminator => 8;

   public RectanglePathPrimitiveStoreModel()
   {
   }

   internal static RectanglePathPrimitiveStoreModel From(NRectanglePath p) => new()
   {
      X = p.Location.X,
      Y = p.Location.Y,
      Width = p.Width,
      Height = p.Height,
      StyleSheetName = p.StyleSheetName,
   };

   public NRectanglePath CreatePrimitive()
   {
      // The same location and size that From read are used here, so the rectangle's position and
      // size round-trip unchanged.
      var result = new NRectanglePath(new NPointF(X, Y), new NSizeF(Width, Height));
      result.StyleSheetName = StyleSheetName;
      return result;
   }
}
