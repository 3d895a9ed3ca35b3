/*
 * Immutable snapshot of a load-FB element: its base snapshot, the FB variable index and the Guids
 * of connected elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementLoadFbSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; private set; }

        public int FbVariableIndex { get; private set; }

        public Guid[] ConnectedElements { get; private set; }

        public ElementLoadFbSnapshot(ElementSnapshot elementSnapshot, int fbVariableIndex, IEnumerable<Guid> connectedElements)
        {
            ElementSnapshot = elementSnapshot;
            FbVariableIndex = fbVariableIndex;
            // The Guids are copied into an array at construction, so later changes to the source
            // sequence do not reach the snapshot.
            ConnectedElements = connectedElements.ToArray();
        }
    }
}
