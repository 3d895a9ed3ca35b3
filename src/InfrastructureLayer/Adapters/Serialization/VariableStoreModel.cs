/*
 * Stores a variable's id, owner id, comment and default value, and converts them to and from
 * VariableSnapshot. From and CreateVariableSnapshot are inverses, field for field.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class VariableStoreModel
{
    public Guid UniqueId { get; init; }

    public Guid OwnerUniqueId { get; init; }

    public string? Comment { get; init; }

    /// <summary>
    /// The value is typed as object, so no declared type travels with it. Its runtime type after
    /// loading depends on the serializer.
    /// </summary>
    public object? DefaultValue { get; init; }

    internal static VariableStoreModel From(VariableSnapshot snapshot) =>
        new()
        {
            UniqueId = snapshot.UniqueId,
            DefaultValue = snapshot.DefaultValue,
            Comment = snapshot.Comment,
            OwnerUniqueId = snapshot.OwnerUniqueId
        };

    /// <summary>
    /// Positional order: id, owner id, comment, default value.
    /// </summary>
    public VariableSnapshot CreateVariableSnapshot() => new(UniqueId, OwnerUniqueId, Comment, DefaultValue);
}
