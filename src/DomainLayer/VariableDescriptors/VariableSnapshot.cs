/*
 * Immutable record of the fields shared by all variable snapshots: the variable's Guid, its
 * owner's Guid, an optional comment and an optional default value of any type.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System;

public sealed class VariableSnapshot
{
    public Guid UniqueId { get; }

    public Guid OwnerUniqueId { get; }

    public string? Comment { get; }

    public object? DefaultValue { get; }

    public VariableSnapshot(Guid uniqueId, Guid ownerUniqueId, string? comment, object? defaultValue)
    {
        UniqueId = uniqueId;
        OwnerUniqueId = ownerUniqueId;
        Comment = comment;
        DefaultValue = defaultValue;
    }
}
