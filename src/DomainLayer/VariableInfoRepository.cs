/*
 * In-memory store of variable infos keyed by UniqueId, starting empty or filled from an optional
 * sequence. Lookups return null for unknown ids; Add throws ArgumentException on a duplicate id,
 * as does the constructor when the initial sequence repeats one. Remove reports whether the id was
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class VariableInfoRepository : IVariableInfoRepository
    {
        private readonly Dictionary<Guid, BaseVariableInfo> _variableInfos;

        public VariableInfoRepository(IEnumerable<BaseVariableInfo> variableInfos = null)
        {
            _variableInfos = (variableInfos ?? Enumerable.Empty<BaseVariableInfo>()).ToDictionary(item => item.UniqueId);
        }

        public BaseVariableInfo GetByUniqueId(Guid uniqueId)
        {
            return _variableInfos.TryGetValue(uniqueId, out var variableInfo) ? variableInfo : null;
        }

        public void Add(BaseVariableInfo variableInfo)
        {
            _variableInfos.Add(variableInfo.UniqueId, variableInfo);
        }

        public IEnumerable<BaseVariableInfo> GetAll()
        {
            // Returns the dictionary's live value collection, so later adds and removes show
            // through it.
            return _variableInfos.Values;
        }

        public bool Remove(BaseVariableInfo variableInfo)
        {
            return _variableInfos.Remove(variableInfo.UniqueId);
        }

        public void Clear()
        {
            _variableInfos.Clear();
        }
    }
}
