/*
 * Builds orthogonal routable connectors for the diagram. A finished connector takes its points and
 * a stroke colored by ConnectorColorSelector from the ports' variable types; a preview connector
 * gets no points and no custom style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.Factories
{
    internal sealed class ConnectorFactory : IConnectorFactory
    {
        private readonly ConnectorColorSelector _connectorColorSelector;

        internal ConnectorFactory()
        {
            _connectorColorSelector = new ConnectorColorSelector();
        }

        public NRoutableConnector Create(
            IList<NPointF> points,
            PortConnection fromPort,
            PortConnection toPort,
            bool preview)
        
        {
            // A preview connector is returned before the null check, so points may be null while
            // previewing.
            if (preview)
            {
                return new Connector(RoutableConnectorType.Orthogonal, RerouteAutomatically.OnMovedOnLoadFile);
            }

            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }
            // preview is false at this point, so the selector derives the color from the port
            // types rather than returning black.
            var strokeStyle = new NStrokeStyle(_connectorColorSelector.GetStrokeColor(fromPort, toPort, preview));
 
            var connector = new Connector(RoutableConnectorType.Orthogonal, points.ToArray())
            { RerouteAutomatically = RerouteAutomatically.OnMovedOnLoadFile };

            // One stroke style object serves as both the default and the current stroke, so the
            // connector keeps its type color.
            connector.Style = new Connector.NMyStyle
            {
                DefaultStrokeStyle = strokeStyle,
                StrokeStyle        = strokeStyle,
            };

            return connector;
        }
    }
}
