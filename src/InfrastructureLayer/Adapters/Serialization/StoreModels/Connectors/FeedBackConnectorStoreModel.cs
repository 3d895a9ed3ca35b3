/*
 * Captures a feedback connector as a shared connector model plus its execution order, and rebuilds
 * one with a fixed dashed look. Its discriminator is 2, which tells it apart from the simple
 * connector model's 1. When rebuilding, it raises a deferred event carrying the stored z-order so
 * that z-order can be applied later.
 */
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
    public class FeedBackConnectorStoreModel : BaseConnectorStoreModel
    {
        public ConnectorStoreModel ConnectorModel { get; init; }

        public int OrderExecution { get; init; }

        public override int Discriminator => 2;

        internal static FeedBackConnectorStoreModel From(FeedBackConnector connector)
        {
            return new FeedBackConnectorStoreModel
            {
                ConnectorModel = ConnectorStoreModel.From(connector),
                OrderExecution = connector.Order,
            };
        }

        internal FeedBackConnector CreateConnector()
        {
            // The custom dash pattern and triangle caps give feedback connectors a look that
            // differs from the solid stroke of simple connectors.
            var strokeStyle = new NStrokeStyle(1, Color.FromArgb(ConnectorModel.Color))
            {
                CustomPattern = 43690,
                DashCap = DashCap.Triangle,
                Pattern = LinePattern.Custom,
            };

            // Rerouting is switched off so the stored points are kept exactly as saved.
            var connector = new FeedBackConnector(RoutableConnectorType.Rectilinear, ConnectorModel.Points.Select(item => new NPointF(item)).ToArray())
            {
                UniqueId = ConnectorModel.UniqueId,
                RerouteAutomatically = RerouteAutomatically.No,
            };
            // The same stroke goes into both default and current stroke styles, which keeps
            // ConnectorStoreModel.From reading the same colour back on the next save.
            connector.Style = new Connector.NMyStyle()
            {
                InteractivityStyle = new NInteractivityStyle(Resources.String653),
                DefaultStrokeStyle = strokeStyle,
                StrokeStyle = strokeStyle,
            };

            // A negative ZOrder skips the event, so no z-order is applied for that connector.
            if (ConnectorModel.ZOrder >= 0)
            {
                DomainEvents.RaiseWithDeferredCreation(
                    () => new NodeZOrderDiscoveredEvent(ConnectorModel.UniqueId, ConnectorModel.ZOrder)
                );
            }

            return connector;
        }
    }
}
