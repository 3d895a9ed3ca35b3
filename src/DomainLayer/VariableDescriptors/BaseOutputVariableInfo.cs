/*
 * Abstract base for variables tied to a device output by index. Each instance gets a fresh Guid
 * and keeps its name and type in private fields behind the inherited accessors.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System;

using Owen.ProgrammableRelay;
using Owen.Compiling;

#pragma warning disable CA1716
#pragma warning disable CA1032
#pragma warning disable CA1721
public abstract class BaseOutputVariableInfo
#pragma warning restore CA1721
    : BaseVariableInfo
#pragma warning restore CA1032
#pragma warning restore CA1716
{
    private readonly int _outputIndex;
    private string? _nameVariable;
    private VariableType _typeVariable;
    
    public abstract GlobalVariableIndex GetGlobalVariableIndex();

    internal BaseOutputVariableInfo(int outputIndex)
        : base(Guid.NewGuid())
    {
        _outputIndex = outputIndex;
    }

    public override bool IsVirtual => false;
    /// <summary>
    /// The setter discards its value, so IsRetain stays false even after an assignment.
    /// </summary>
    public override bool IsRetain { get => false; set { } }
    /// <summary>
    /// Returns the index given at construction, which is not range-checked.
    /// </summary>
    public int OutputNumber => _outputIndex;

    public override BaseVariableInfo CloneWithNewId()
    {
        // Output variables cannot be copied under a new id; this call always throws.
        throw new NotSupportedException();
    }
    protected override VariableType GetVariableType() => _typeVariable;
    
    protected override void SetVariableType(VariableType variableType)
    {
        _typeVariable = variableType;
    }
    
    protected override void SetNameVariable(string? value)
    {
        _nameVariable = value;
    }

    protected override string? GetNameVariable() => _nameVariable;
}
