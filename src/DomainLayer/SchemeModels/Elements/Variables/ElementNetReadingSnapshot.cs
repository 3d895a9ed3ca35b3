/*
 * Holds a network-reading element's data as read-only values: its element snapshot, the id of the
 * variable info it uses, a default value of any type, and the ids of connected elements. The
 * connected ids are copied to an array in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables
{
    public sealed class ElementNetReadingSnapshot
    {
        #region constructors

        public ElementNetReadingSnapshot(
            ElementSnapshot elementSnapshot,
            Guid variableInfoUId,
            IEnumerable<Guid> connectedElements,
            object defaultValue)
        {
            ElementSnapshot = elementSnapshot;
            VariableInfoUId = variableInfoUId;
            DefaultValue = defaultValue;
            // Copying here means later changes to the caller's sequence do not reach the snapshot;
            // a null sequence throws from ToArray.
            ConnectedElements = connectedElements.ToArray();
        }

        #endregion

        #region properties

        public ElementSnapshot ElementSnapshot { get; }

        public Guid VariableInfoUId { get; }

        /// <summary>
        /// Typed as object, so no particular value type is fixed by the snapshot.
        /// </summary>
        public object DefaultValue { get; }

        public Guid[] ConnectedElements { get; }

        #endregion
    }
}
