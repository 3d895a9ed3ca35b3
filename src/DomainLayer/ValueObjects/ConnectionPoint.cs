/*
 * Names one port on one element by the element and the port's identifier, and looks the port up on
 * demand among the element's port connections.
 */
using System;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ValueObjects
{
    public class ConnectionPoint
    {
        private readonly Element _element;
        private readonly Guid _elementPortId;

        public Element ConnectionElement
        {
            get { return _element; }
        }

        public Guid ConnectionPortId
        {
            get { return _elementPortId; }
        }

        public PortConnection GetConnection()
        {
            // First throws InvalidOperationException when no PortConnection has this identifier,
            // and IsInputConnectionPoint passes that on.
            return ConnectionElement.Ports.Nodes.OfType<PortConnection>().First(p => p.UniqueId.Equals(_elementPortId));
        }

        /// <summary>
        /// Определяет, является ли порт входным.
        /// </summary>
        /// <returns>результат выполнения.</returns>
        public bool IsInputConnectionPoint()
        {
            return GetConnection().TypePort == PortType.Input;
        }

        public ConnectionPoint(Element element, Guid portId)
        {
            _element = element;
            _elementPortId = portId;
        }
    }
}
