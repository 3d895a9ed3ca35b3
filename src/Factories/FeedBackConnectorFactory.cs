/*
 * Builds orthogonal feedback connectors. They are colored by port type like ordinary connectors,
 * but drawn one unit wide with a custom line pattern, triangle dash caps and a resource-based
 * interactivity style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.Factories
{
    internal sealed class FeedBackConnectorFactory : IConnectorFactory
    {
        private readonly ConnectorColorSelector _connectorColorSelector;

        internal FeedBackConnectorFactory()
        {
            _connectorColorSelector = new ConnectorColorSelector();
        }

        public NRoutableConnector Create(IList<NPointF> points, PortConnection fromPort, PortConnection toPort,
            bool preview)
        {
            if (preview)
            {
                // The preview connector gets no points, no reroute mode and no style, and it is
                // returned before points is checked.
                return new FeedBackConnector(RoutableConnectorType.Orthogonal);
            }
            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }
            // preview is false here, so the color comes from the port types; the same style then
            // serves as both the default and the current stroke.
            var strokeStyle = new NStrokeStyle(1f, _connectorColorSelector.GetStrokeColor(fromPort, toPort, preview)){
                CustomPattern = 0xAAAA,
                DashCap = System.Drawing.Drawing2D.DashCap.Triangle,
                Pattern = LinePattern.Custom};

            var connector = new FeedBackConnector(RoutableConnectorType.Orthogonal, points.ToArray())
            { RerouteAutomatically = RerouteAutomatically.OnMovedOnLoadFile };

            connector.Style = new Connector.NMyStyle
            {
                InteractivityStyle = new NInteractivityStyle(ProgramRelayFBD.Properties.Resources.String653),
                DefaultStrokeStyle = strokeStyle,
                StrokeStyle = strokeStyle,
            };
            
            return connector;
        }
    }
}
