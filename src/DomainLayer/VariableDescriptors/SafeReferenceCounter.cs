/*
 * Lock-guarded wrapper over a caller-supplied list of references to one variable. Adding, removing
 * and listing all take the same lock. Each add or removal notifies the reference with the
 * variable's Guid while the lock is still held.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System.Collections.Generic;
using System.Linq;
using System;

using Owen.ProgrammableRelay;

public sealed class SafeReferenceCounter
{
    private readonly IList<BaseReferenceToVariableDescriptor> _referenceCounter;
    private readonly object _referencesLock = new();

    public SafeReferenceCounter(IList<BaseReferenceToVariableDescriptor> referenceCounter)
    {
        _referenceCounter = referenceCounter ?? throw new ArgumentNullException(nameof(referenceCounter));
    }

    internal void Add(BaseReferenceToVariableDescriptor reference, Guid variableUniqueId)
    {
        lock (_referencesLock)
        {
            // A reference that is already present is neither added again nor notified a second
            // time.
            if(_referenceCounter.IndexOf(reference) < 0)
            {
                _referenceCounter.Add(reference);
                reference.OnAddedToVariable(variableUniqueId);
            }
        }
    }

    internal IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
    {
        lock (_referencesLock)
        {
            // Returns an array copy, so callers can enumerate it while other threads change the
            // list.
            return _referenceCounter.ToArray();
        }
    }

    internal bool Remove(BaseReferenceToVariableDescriptor reference, Guid variableUniqueId)
    {
        lock (_referencesLock)
        {
            // The removal callback runs even when the reference was not in the list; the returned
            // bool reports whether it was.
            var result = _referenceCounter.Remove(reference);
            reference.OnRemovedFromVariable(variableUniqueId);
            return result;
        }
    }

    internal int RemoveAll(Guid variableUniqueId, Predicate<BaseReferenceToVariableDescriptor>? predicate = null)
    {
        List<BaseReferenceToVariableDescriptor> list;
        lock (_referencesLock)
        {
            // This filtering reads the list under the lock.
            list = predicate is not null
                ? _referenceCounter.Where(item => predicate(item)).ToList()
                : _referenceCounter.ToList();

            // Loops over the separate copy, because removing from _referenceCounter while
            // enumerating it directly would throw.
            foreach (var item in list)
            {
                _referenceCounter.Remove(item);
                item.OnRemovedFromVariable(variableUniqueId);
            }
        }

        // Example: with three references and a predicate matching two of them, those two are
        // removed and notified and 2 is returned. A null predicate removes every reference.
        return list.Count;
    }
}
