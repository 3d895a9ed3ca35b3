/*
 * Singleton IRs485VariableInfo for a variable that has not been resolved. It can be held and
 * passed around, but every property getter, every setter and every method throws the same
 * not-resolved exception, so any attempt to read, change, count or copy it fails at once.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System;
using System.Collections.Generic;

using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer;

public sealed class NotResolvedRs485VariableInfo : IRs485VariableInfo, IVariableDescriptorContainer
{
    private NotResolvedRs485VariableInfo()
    {
    }

    /// <summary>
    /// The private constructor makes Instance the single object, so comparing a reference with
    /// Instance identifies an unresolved variable.
    /// </summary>
    public static IRs485VariableInfo Instance { get; } = new NotResolvedRs485VariableInfo();

    /// <summary>
    /// The method contains no yield, so it throws on the call itself rather than on first
    /// enumeration.
    /// </summary>
    public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
    {
        throw new ObjeсtWasNotResolvedException();
    }

    public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
    {
        throw new ObjeсtWasNotResolvedException();
    }

    #region Implementation of IRs485VariableInfo

    public Guid VariableId
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public string Name
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public Rs485ReadFunction ReadFunction
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public Rs485WriteFunction WriteFunction
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public VariableType Type
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public uint Register
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public uint Bit
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public string Comment
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    public IRs485DeviceInfo DeviceModelInfo
    {
        get => throw new ObjeсtWasNotResolvedException();
        set => throw new ObjeсtWasNotResolvedException();
    }

    /// <summary>
    /// Because this throws, a register total cannot be computed over a set that still contains an
    /// unresolved variable.
    /// </summary>
    public int GetRegisterCount()
    {
        throw new ObjeсtWasNotResolvedException();
    }

    /// <summary>
    /// Copying any structure that still holds this instance fails here.
    /// </summary>
    public IRs485VariableInfo Clone()
    {
        throw new ObjeсtWasNotResolvedException();
    }

    #endregion

}
