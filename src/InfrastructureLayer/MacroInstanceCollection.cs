/*
 * Keeps macro instances keyed by GUID and owns them, so removing one or all of them disposes the
 * instances. Looking up an unknown ID returns null instead of throwing. Enumeration yields the
 * stored instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer;

public sealed class MacroInstanceCollection : IMacroInstanceCollection, IEnumerable<Macro>
{
    private readonly Dictionary<Guid, Macro> _macros = new Dictionary<Guid, Macro>();

    #region IMacroInstanceCollection Members

    /// <summary>
    /// Dictionary.Add throws ArgumentException when the ID is already present, so an existing
    /// instance cannot be replaced silently.
    /// </summary>
    public void AddInstance(Guid macroId, Macro instance)
    {
        _macros.Add(macroId, instance);
    }

    public IEnumerable<Guid> GetAllInstanceIds()
    {
        // Returns the live key collection, so changing the collection while a caller enumerates
        // these keys throws.
        return _macros.Keys;
    }

    public Macro GetInstance(Guid macroId)
    {
        if (_macros.TryGetValue(macroId, out var macro))
            return macro;
        
        return null;
    }

    public void RemoveInstance(Guid macroId)
    {
        if (!_macros.TryGetValue(macroId, out var macro))
            return;
        
        // The entry is removed before disposal, so it is gone even if Dispose throws; an unknown
        // ID is ignored.
        _macros.Remove(macroId);
        macro.Dispose();
    }

    /// <summary>
    /// Disposes every instance before clearing; if one Dispose throws, the clear is skipped and all
    /// entries remain.
    /// </summary>
    public void RemoveAllInstances()
    {
        foreach (var macro in _macros.Values)
        {
            macro.Dispose();
        }
        
        _macros.Clear();
    }
    #endregion

    #region Implementation of IEnumerable

    /// <inheritdoc />
    public IEnumerator<Macro> GetEnumerator()
    {
        return _macros.Values.GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    #endregion
}
