/*
 * Mirrors a DescriptionNodeValueSnapshot field for field. From copies the value, property name,
 * parameter id and name out of a snapshot, and CreateDescriptionNodeValueSnapshot passes the same
 * four back in that order, so the two calls form a round trip.
 */
using Owen.DeviceContainersVer2.ValueObjects;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences
{
    public class DescriptionNodeValueStoreModel
    {
        public string Value { get; init; }

        public string PropertyName { get; init; }

        public int ParameterId { get; init; }

        public string Name { get; init; }

        internal static DescriptionNodeValueStoreModel From(DescriptionNodeValueSnapshot snapshot)
            => new()
            {
                Value = snapshot.Value,
                PropertyName = snapshot.PropertyName,
                ParameterId = snapshot.ParameterId,
                Name = snapshot.Name,
            };

        public DescriptionNodeValueSnapshot CreateDescriptionNodeValueSnapshot()
            => new(Value, PropertyName, ParameterId, Name);
    }
}
