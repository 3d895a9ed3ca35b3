/*
 * Creates a routable connector through the given points between two ports, optionally as a
 * preview.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IConnectorFactory
{
    NRoutableConnector Create(IList<NPointF> points,
        PortConnection fromPort, PortConnection toPort, bool preview);
}
