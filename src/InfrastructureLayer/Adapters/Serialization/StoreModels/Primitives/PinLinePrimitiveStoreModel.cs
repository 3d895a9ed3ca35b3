/*
 * Saves an NMyLinePath as a line record plus its id, name and an ARGB stroke color. It rebuilds
 * the path with a Connector.NMyStyle carrying that color.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class PinLinePrimitiveStoreModel : BasePrimitiveStoreModel
{
   public LinePrimitiveStoreModel LineModel { get; init; } = null!;

   public Guid UniqueId { get; init; }

   public string Name { get; init; } = null!;

   /// <summary>
   /// ARGB value as returned by Color.ToArgb. After From it is never 0.
   /// </summary>
   public int Color { get; init; }

   public override int Discriminator => 3;

   public PinLinePrimitiveStoreModel()
   {
   }

   internal static PinLinePrimitiveStoreModel From(NMyLinePath p)
   {
      // An NMyStyle gives its DefaultStrokeStyle color. Any other style gives its StrokeStyle
      // color. A missing style or stroke gives 0.
      var color = (p.Style is Connector.NMyStyle style ? style.DefaultStrokeStyle : p.Style?.StrokeStyle)?.Color.ToArgb() ?? 0;
      // ARGB 0 (transparent black) is treated the same as no color and becomes opaque black,
      // Color.Black.ToArgb() = -16777216.
      if(color == 0) // Не задан цвет
      {
         color = System.Drawing.Color.Black.ToArgb();
      }

      return new PinLinePrimitiveStoreModel()
      {
         UniqueId = p.UniqueId,
         Name = p.Name,
         LineModel = LinePrimitiveStoreModel.From(p),
         Color = color
      };
   }

   public NMyLinePath CreatePrimitive()
   {
      // One stroke style instance is assigned to both DefaultStrokeStyle and StrokeStyle. The
      // rebuilt pin therefore starts with the stored color in both.
      var l = new NStrokeStyle(System.Drawing.Color.FromArgb(Color));

      return new NMyLinePath(LineModel.StartPointX, LineModel.StartPointY, LineModel.EndPointX, LineModel.EndPointY)
      {
         UniqueId = UniqueId,
         Name = Name,
         Style = new Connector.NMyStyle() { DefaultStrokeStyle = l, StrokeStyle = l }
      };
   }
}
