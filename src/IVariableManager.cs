/*
 * Manages variable infos identified by Guid. It adds them, removes them by instance or by id with
 * a bool result, filters them with an optional predicate, and raises events carrying the removed
 * or added ids.
 */
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    public interface IVariableManager
    {
        event Action<object, Guid> VariableInfoRemoved;
        event Action<object, IEnumerable<Guid>> VariablesInfoAdded;

        IEnumerable<BaseVariableInfo> GetVariables(Func<BaseVariableInfo, bool> filter = null);
        IVariableDescriptor GetVariableDescriptor(Guid idVariable);
        void Add(BaseVariableInfo variableInfo);
        bool Remove(BaseVariableInfo infoVariable);
        bool RemoveByUniqueId(Guid variableId);
    }
}
