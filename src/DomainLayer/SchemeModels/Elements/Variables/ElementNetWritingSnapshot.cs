/*
 * Holds a network-writing element's data as read-only values: its element snapshot, the id of the
 * variable info it writes, the store mode and a tolerance. It matches ElementVarStoreSnapshot
 * except that it has no Version.
 */
using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables
{
    public sealed class ElementNetWritingSnapshot
    {
        #region constructors

        public ElementNetWritingSnapshot(
            ElementSnapshot elementSnapshot,
            Guid variableInfoUId,
            StoreMode storeMode,
            float tolerance)
        {
            ElementSnapshot = elementSnapshot;
            VariableInfoUId = variableInfoUId;
            StoreMode = storeMode;
            Tolerance = tolerance;
        }

        #endregion

        #region properties

        public ElementSnapshot ElementSnapshot { get; }

        public Guid VariableInfoUId { get; }

        public StoreMode StoreMode { get; }

        /// <summary>
        /// Stored as given; the snapshot puts no range on it.
        /// </summary>
        public float Tolerance { get; }

        #endregion
    }
}
