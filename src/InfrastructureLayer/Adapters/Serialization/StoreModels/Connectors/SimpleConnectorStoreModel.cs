/*
 * Captures an ordinary connector through the shared connector model and rebuilds it with a solid
 * stroke in the saved colour. Its discriminator is 1. Unlike the feedback model, it stores no
 * execution order and sets no interactivity style, but it likewise raises a deferred z-order event
 * after rebuilding.
 */
using System.Linq;
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
    public class SimpleConnectorStoreModel : BaseConnectorStoreModel
    {
        public ConnectorStoreModel ConnectorModel { get; init; }

        public override int Discriminator => 1;

        internal static SimpleConnectorStoreModel From(Connector connector)
        {
            return new SimpleConnectorStoreModel
            {
                ConnectorModel = ConnectorStoreModel.From(connector)
            };
        }

        public Connector CreateConnector()
        {
            // The stroke is built only from the stored ARGB colour, with the library's default
            // width and pattern.
            var strokeStyle = new NStrokeStyle(Color.FromArgb(ConnectorModel.Color));
            // Rerouting is off so the saved route points are kept as stored.
            var connector = new Connector(RoutableConnectorType.Rectilinear, ConnectorModel.Points.Select(item => new NPointF(item)).ToArray())
            {
                UniqueId = ConnectorModel.UniqueId,
                RerouteAutomatically = RerouteAutomatically.No,
            };
            connector.Style = new Connector.NMyStyle()
            {
                DefaultStrokeStyle = strokeStyle,
                StrokeStyle = strokeStyle,
            };

            // The event is raised only for a ZOrder of zero or more, so a negative value leaves
            // the z-order unset.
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
