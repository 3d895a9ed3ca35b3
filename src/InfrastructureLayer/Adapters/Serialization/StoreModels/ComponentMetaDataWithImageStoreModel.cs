/*
 * Converts a component's metadata snapshot, picture included, to a flat stored shape and back.
 * From copies every field and turns both dates into DateTime.ToBinary numbers. CreateSnapshot
 * rebuilds the snapshot and decodes the dates with DateTime.FromBinary.
 */
using System;
using System.Drawing;
using Owen.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored description of a library component with its picture, for the components kept in the
    /// library and the device templates. The dates are kept as DateTime.ToBinary values.
    /// </summary>
    public class ComponentMetaDataWithImageStoreModel
    {
        public Guid UniqueId { get; init; }

        public Guid ModificationId { get; init; }

        public string Name { get; init; }

        public string Description { get; init; }

        public string Author { get; init; }

        public string GroupName { get; init; }

        public string[] Tags { get; init; }

        public Image Image { get; init; }

        /// <summary>
        /// ToBinary packs the ticks together with the DateTime.Kind, so a round trip through
        /// FromBinary keeps whether the date was UTC, local or unspecified.
        /// </summary>
        public long CreationDateTime { get; init; }

        public long ModificationDateTime { get; init; }

        internal static ComponentMetaDataWithImageStoreModel From(ComponentMetaDataSnapshot snapshot) => new()
        {
            UniqueId = snapshot.UniqueId,
            ModificationId = snapshot.ModificationId,
            Name = snapshot.Name,
            Description = snapshot.Description,
            Author = snapshot.Author,
            GroupName = snapshot.GroupName,
            Tags = snapshot.Tags.ToArray(),
            Image = snapshot.Image,
            CreationDateTime = snapshot.CreationDateTime.ToBinary(),
            ModificationDateTime = snapshot.ModificationDateTime.ToBinary()
        };

        /// <summary>
        /// A Tags array missing from the stored data becomes an empty array, so the rebuilt
        /// snapshot never gets a null tag list.
        /// </summary>
        public ComponentMetaDataSnapshot CreateSnapshot() => new(UniqueId, ModificationId, Name, Description, Author, GroupName,
            Tags ?? Array.Empty<string>(), Image, DateTime.FromBinary(CreationDateTime), DateTime.FromBinary(ModificationDateTime));
    }
}
