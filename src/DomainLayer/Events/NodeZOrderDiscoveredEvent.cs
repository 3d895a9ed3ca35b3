/*
 * Domain event pairing a node's unique id with the z-order found for it, both fixed at
 * construction.
 */
using Nevron.GraphicsCore;
using Owen.General;
using System;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class NodeZOrderDiscoveredEvent : DomainEvent
{
    public Guid NodeUniqueId { get; }
    public int ZOrder { get; }

    public NodeZOrderDiscoveredEvent(Guid nodeUniqueId,
                                     int zOrder)
    {
        NodeUniqueId = nodeUniqueId;
        ZOrder = zOrder;
    }
}
