/*
 * Saves an NPolygonPath as an array of points plus a style sheet name, and rebuilds the polygon
 * from them.
 */
using System.Linq;
using Nevron.Diagram;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class PolygonPathStoreModel : BasePrimitiveStoreModel
{
   public PointF[] Points { get; init; } = null!;

   public string? StyleSheetName { get; init; }

   public override int Discriminator => 9;

   public PolygonPathStoreModel()
   {
   }

   internal static PolygonPathStoreModel From(NPolygonPath p) => new()
   {
      Points = p.Points.Select(item => item.ToPointF()).ToArray(),
      StyleSheetName = p.StyleSheetName,
   };

   public NPolygonPath CreatePrimitive()
   {
      // Each stored PointF becomes an NPointF in the same order before the path is built.
      var result = new NPolygonPath(Points.Select(item => new Nevron.GraphicsCore.NPointF(item)).ToArray());
      result.StyleSheetName = StyleSheetName;
      return result;
   }
}
