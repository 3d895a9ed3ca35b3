/*
 * Immutable record pairing a general variable snapshot with a network variable's model Guid and
 * data type; the arguments are stored without checks.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System;
using Owen.ProgrammableRelay;

public sealed class NetworkVariableSnapshot
{
    public VariableSnapshot VariableSnapshot { get; }

    public VariableType DataType { get; }

    public Guid VariableModelUId { get; }

    public NetworkVariableSnapshot(VariableSnapshot variableSnapshot, Guid variableModelUId, VariableType dataType)
    {
        VariableSnapshot = variableSnapshot;
        VariableModelUId = variableModelUId;
        DataType = dataType;
    }
}
