/*
 * Stores an ArrayPropertySnapshot as its name array plus an array of per-item store models,
 * converting each item through PropertyItemStoreModel in both directions.
 */
using ProgramRelayFBD.DomainLayer;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class ArrayPropertyStoreModel
    {
        public string[] UniquePropertyNames { get; init; }

        public PropertyItemStoreModel[] PropertyItemModels { get; init; }

        internal static ArrayPropertyStoreModel From(ArrayPropertySnapshot snapshot) => new ArrayPropertyStoreModel()
        {
            UniquePropertyNames = snapshot.UniquePropertyNames,
            PropertyItemModels = snapshot.PropertyItemSnapshots.Select(PropertyItemStoreModel.From).ToArray()
        };

        /// <summary>
        /// The items reach the snapshot as a deferred Select, so each item is converted only when
        /// that sequence is enumerated.
        /// </summary>
        public ArrayPropertySnapshot CreateArrayPropertySnapshot() => new(UniquePropertyNames, PropertyItemModels.Select(item => item.CreatePropertyItemSnapshot()));
    }
}
