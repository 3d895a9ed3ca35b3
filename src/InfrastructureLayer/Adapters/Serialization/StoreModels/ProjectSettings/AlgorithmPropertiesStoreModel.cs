/*
 * Copies the algorithm's group, number and version strings to a stored setting and back. All three
 * stay strings, so a number such as "012" keeps its leading zero.
 */
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings
{
    /// <summary>
    /// Stored properties of the algorithm: group, number and version.
    /// </summary>
    public class AlgorithmPropertiesStoreModel : BaseProjectSettingStoreModel
    {
        public string Group { get; init; } = null!;

        public string Number { get; init; } = null!;

        public string Version { get; init; } = null!;

        /// <summary>
        /// The discriminator is the integer value of the ProjectSettingDiscriminator member, so
        /// renumbering that enum changes what stored data contains.
        /// </summary>
        public override int Discriminator => (int)ProjectSettingDiscriminator.AlgorithmProperties;

        internal static AlgorithmPropertiesStoreModel From(AlgorithmPropertiesSnapshot snapshot) => new()
        {
            Group = snapshot.Group,
            Number = snapshot.Number,
            Version = snapshot.Version
        };

        public AlgorithmPropertiesSnapshot CreateAlgorithmPropertiesSnapshot() => new(Group, Number, Version);
    }
}
