using System;
using Owen.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored description of a library component: identity, texts, tags and dates. The dates are
    /// kept as DateTime.ToBinary values, which DateTime.FromBinary reads back with their kind.
    /// </summary>
    public class ComponentMetaDataStoreModel
    {
        public Guid UniqueId { get; init; }

        public Guid ModificationId { get; init; }

        public string Name { get; init; }

        public string Description { get; init; }

        public string Author { get; init; }

        public string GroupName { get; init; }

        public string[] Tags { get; init; }

        public long CreationDateTime { get; init; }

        public long ModificationDateTime { get; init; }

        internal static ComponentMetaDataStoreModel From(ComponentMetaDataSnapshot snapshot) => new()
        {
            UniqueId = snapshot.UniqueId,
            ModificationId = snapshot.ModificationId,
            Name = snapshot.Name,
            Description = snapshot.Description,
            Author = snapshot.Author,
            GroupName = snapshot.GroupName,
            Tags = snapshot.Tags.ToArray(),
            CreationDateTime = snapshot.CreationDateTime.ToBinary(),
            ModificationDateTime = snapshot.ModificationDateTime.ToBinary()
        };
    }
}
