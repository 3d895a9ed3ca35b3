/*
 * Abstract base for variables tied to a device input by index. Each instance gets a fresh Guid and
 * keeps its name and type in private fields behind the inherited accessors.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System;

using Owen.ProgrammableRelay;
using Owen.Compiling;

#pragma warning disable CA1716
#pragma warning disable CA1032
#pragma warning disable CA1721
public abstract class BaseInputVariableInfo
#pragma warning restore CA1721
    : BaseVariableInfo
#pragma warning restore CA1032
#pragma warning restore CA1716
{
    private readonly int _indexInput;
    private string? _nameVariable;
    private VariableType _variableType;

    public abstract GlobalVariableIndex GetGlobalVariableIndex();

    internal BaseInputVariableInfo(int indexInput)
        : base(Guid.NewGuid())
    {
        _indexInput = indexInput;
    }

    public override bool IsVirtual => false;
    /// <summary>
    /// The setter discards its value, so IsRetain stays false even after an assignment.
    /// </summary>
    public override bool IsRetain { get => false; set { } }
    /// <summary>
    /// Returns the index given at construction, which is not range-checked.
    /// </summary>
    public int InputNumber => _indexInput;

    public override BaseVariableInfo CloneWithNewId()
    {
        // Input variables cannot be copied under a new id; this call always throws.
        throw new NotSupportedException();
    }
    protected override VariableType GetVariableType() => _variableType;

    protected override void SetVariableType(VariableType variableType)
    {
        _variableType = variableType;
    }

    protected override void SetNameVariable(string? value)
    {
        _nameVariable = value;
    }

    protected override string? GetNameVariable() => _nameVariable;
}
