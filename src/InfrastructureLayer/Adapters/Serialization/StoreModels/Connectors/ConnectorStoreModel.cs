/*
 * Flat, serializable snapshot of a diagram connector's identity, colour, route points, end ports
 * and z-order. The feedback and simple connector store models use it both to capture a connector
 * and to rebuild one.
 */
using System;
using System.Linq;
using System.Drawing;
using Nevron.GraphicsCore;
using Nevron.Diagram;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
    public class ConnectorStoreModel
    {
        public Guid UniqueId { get; init; }

        public int Color { get; init; }

        public PointF[] Points { get; init; }
        
        public Guid FromPortUId { get; init; }
       
        public Guid ToPortUId { get; init; }

        public int ZOrder { get; init; }

        internal static ConnectorStoreModel From(Connector connector)
        {
            // The colour comes from the custom style's default stroke, else the plain stroke
            // style, else black, so a connector without a style still stores a colour.
            var color = (connector.Style as Connector.NMyStyle)?.DefaultStrokeStyle?.Color.ToArgb()
              ?? connector.Style?.StrokeStyle?.Color.ToArgb() ?? System.Drawing.Color.Black.ToArgb();

            return new ConnectorStoreModel
            {
                UniqueId = connector.UniqueId,
                Color = color,
                Points = connector.Points.Select(item => item.ToPointF()).ToArray(),

                FromPortUId = connector.GetOutputPort()?.UniqueId ?? Guid.Empty,
                ToPortUId = connector.GetInputPort()?.UniqueId ?? Guid.Empty,

                ZOrder = connector.ZOrder,
            };
        }
    }
}
