/*
 * Holds a variable element's data as read-only values: its element snapshot, the variable info id,
 * a Version, and the ids of the elements connected to it. It matches ElementNetReadingSnapshot,
 * with Version in place of the default value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables
{
    public sealed class ElementVariableSnapshot
    {
        #region constructors

        public ElementVariableSnapshot(
            ElementSnapshot elementSnapshot,
            Guid variableInfoUId,
            IEnumerable<Guid> connectedElements,
            uint version)
        {
            ElementSnapshot = elementSnapshot;
            VariableInfoUId = variableInfoUId;
            Version = version;
            // Copied to an array here, so the snapshot keeps the ids as they were at construction;
            // a null sequence throws from ToArray.
            ConnectedElements = connectedElements.ToArray();
        }

        #endregion

        #region properties

        public ElementSnapshot ElementSnapshot { get; }

        public Guid VariableInfoUId { get; }
        /// <summary>
        /// Специальное свойство, предназначенное для автоматического обновления переменной в случае пересборки скрипта.
        /// </summary>
        public uint Version { get; }

        public Guid[] ConnectedElements { get; }

        #endregion
    }
}
