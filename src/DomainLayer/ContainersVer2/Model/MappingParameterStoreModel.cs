/*
 * Serializable store of MappingParameterSnapshot records, kept unique by EntityUniqueId.
 * AddSnapshot first removes any snapshot with the same id and then appends, so the latest version
 * sits at the end. RemoveSnapshotByVariable drops every snapshot of one variable. The IModelInfo
 * members are minimal: no children, no device parameters, and CreateNodeContainer throws.
 * ParentModelInfo is get-only and never assigned, so it stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    [Serializable]
    public sealed class MappingParameterStoreModel : IModelInfo
    {
        private List<MappingParameterSnapshot> _snapshots;

        internal MappingParameterStoreModel(IEnumerable<MappingParameterSnapshot> snapshots = null)
        {
            // The input is copied into a new list, and null gives an empty store.
            _snapshots = new List<MappingParameterSnapshot>(snapshots ?? Enumerable.Empty<MappingParameterSnapshot>());
        }

        internal void AddSnapshot(MappingParameterSnapshot snapshot)
        {
            _snapshots.RemoveAll(item => Equals(item.EntityUniqueId, snapshot.EntityUniqueId));
            _snapshots.Add(snapshot);
        }

        internal void RemoveSnapshotByVariable(Guid variableInfoUId) => _snapshots.RemoveAll(item => Equals(item.VariableInfoUniqueId, variableInfoUId));

        /// <summary>
        /// Returns the live list, so enumerating it while adding or removing snapshots fails.
        /// </summary>
        internal IEnumerable<MappingParameterSnapshot> GetSnapshots() => _snapshots;

        #region Implementation of IModelInfo
        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo { get; }

        public INodeContainer CreateNodeContainer(IModuleHost host) => throw new NotSupportedException();

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            yield break;
        }
        #endregion
    }
}
