/*
 * Stores the device's date and time setting with its correction value and rebuilds the snapshot
 * from them. The DateTime is kept as a DateTime, not as a ToBinary number.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings
{
    /// <summary>
    /// Stored date and time setting of the device with its clock correction.
    /// </summary>
    public class DateTimeStoreModel : BaseProjectSettingStoreModel
    {
        public DateTime DateTime { get; init; }

        public float Correction { get; init; }

        /// <summary>
        /// The number comes from ProjectSettingDiscriminator.DateTime, the same enum the algorithm
        /// properties setting uses.
        /// </summary>
        public override int Discriminator => (int)ProjectSettingDiscriminator.DateTime;

        internal static DateTimeStoreModel From(DateTimeModelSnapshot snapshot) => new()
        {
            DateTime = snapshot.DateTime,
            Correction = snapshot.Correction
        };

        public DateTimeModelSnapshot CreateDateTimeSnapshot() => new(DateTime, Correction);
    }
}
