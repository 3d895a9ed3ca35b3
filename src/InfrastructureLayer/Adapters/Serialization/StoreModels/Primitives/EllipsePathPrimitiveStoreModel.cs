/*
 * Saves an NEllipsePath as its center, size and style sheet name, and rebuilds the path from those
 * values.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class EllipsePathPrimitiveStoreModel : BasePrimitiveStoreModel
{
   public PointF Center { get; init; }

   public SizeF Size { get; init; }

   public string? StyleSheetName { get; init; }

   public override int Discriminator => 6;

   public EllipsePathPrimitiveStoreModel()
   {
   }

   internal static EllipsePathPrimitiveStoreModel From(NEllipsePath p) => new()
   {
      Center = p.Center.ToPointF(),
      Size = p.Bounds.Size.ToSizeF(),
      StyleSheetName = p.StyleSheetName,
   };

   public NEllipsePath CreatePrimitive()
   {
      // The style sheet name is set after construction. A null name is stored and restored as
      // null.
      var result = new NEllipsePath(new NPointF(Center), new NSizeF(Size));
      result.StyleSheetName = StyleSheetName;
      return result;
   }
}
