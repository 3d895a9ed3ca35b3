/*
 * Immutable record for a standard variable: the common snapshot plus the variable's name, retain
 * flag and data type, all stored as passed without validation.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using Owen.ProgrammableRelay;

public sealed class StandardVariableSnapshot
{
    public VariableSnapshot VariableSnapshot { get; }

    public string Name { get; }

    public bool IsRetain { get; }
    public VariableType DataType { get; }

    public StandardVariableSnapshot(VariableSnapshot variableSnapshot, string name, bool isRetain, VariableType dataType)
    {
        VariableSnapshot = variableSnapshot;
        Name = name;
        IsRetain = isRetain;
        DataType = dataType;
    }
}
