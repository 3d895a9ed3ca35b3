/*
 * Saves an NLinePath as four floats for its start and end points, and rebuilds a line from them.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class LinePrimitiveStoreModel : BasePrimitiveStoreModel
{
   public float StartPointX { get; init; }

   public float StartPointY { get; init; }

   public float EndPointX { get; init; }

   public float EndPointY { get; init; }

   public override int Discriminator => 4;

   public LinePrimitiveStoreModel()
   {
   }

   internal static LinePrimitiveStoreModel From(NLinePath p) => new()
   {
      StartPointX = p.StartPoint.X,
      StartPointY = p.StartPoint.Y,
      EndPointX = p.EndPoint.X,
      EndPointY = p.EndPoint.Y,
   };

   /// <summary>
   /// Arguments go in the order start X, start Y, end X, end Y, matching the fields From fills.
   /// </summary>
   public NLinePath CreatePrimitive() => new NLinePath(StartPointX, StartPointY, EndPointX, EndPointY);
}
