/*
 * Holds a variable-store element's data as read-only values: its element snapshot, the variable
 * info id, the store mode, the tolerance and a Version number. It has every field of
 * ElementNetWritingSnapshot plus Version.
 */
using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables
{
    public sealed class ElementVarStoreSnapshot
    {
        #region constructors

        public ElementVarStoreSnapshot(
            ElementSnapshot elementSnapshot,
            Guid variableInfoUId,
            StoreMode storeMode,
            float tolerance,
            uint version)
        {
            ElementSnapshot = elementSnapshot;
            VariableInfoUId = variableInfoUId;
            StoreMode = storeMode;
            Tolerance = tolerance;
            // Version is only carried through; nothing in the snapshot changes it.
            Version = version;
        }

        #endregion

        #region properties

        public ElementSnapshot ElementSnapshot { get; }

        public Guid VariableInfoUId { get; }

        public StoreMode StoreMode { get; }

        public float Tolerance { get; }

        /// <summary>
        /// Специальное свойство, предназначенное для автоматического обновления переменной в случае пересборки скрипта.
        /// </summary>
        public uint Version { get; }

        #endregion
    }
}
