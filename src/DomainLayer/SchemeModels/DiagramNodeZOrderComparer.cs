/*
 * Orders Nevron diagram elements by z-order values looked up through each element's UniqueId in a
 * dictionary supplied by the caller.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    public sealed class DiagramNodeZOrderComparer : IComparer<NDiagramElement>
    {
        private readonly IDictionary<Guid, int> _nodeZOrders;

        public DiagramNodeZOrderComparer(IDictionary<Guid, int> nodeZOrders)
        {
            _nodeZOrders = nodeZOrders ?? throw new ArgumentNullException("nodeZOrders");
        }

        public int Compare(NDiagramElement x, NDiagramElement y)
        {
            int xLayerIndex;
            int yLayerIndex;
            // A null element, or one with no entry in the dictionary, compares as equal (0) to
            // anything rather than throwing; otherwise the lower stored value sorts first.
            return x == null || !_nodeZOrders.TryGetValue(x.UniqueId, out xLayerIndex)
                   || y == null || !_nodeZOrders.TryGetValue(y.UniqueId, out yLayerIndex) ? 0 : xLayerIndex.CompareTo(yLayerIndex);
        }
    }
}
