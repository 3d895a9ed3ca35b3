/*
 * Stores a nested macro element's properties as two parallel arrays. Names are at one index and
 * their matching property items at the same index, and MacroPropertyTranslator joins them back
 * into a dictionary.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class NestedMacroElementPropertyStoreModel : BaseMacroPropertyStoreModel
    {
        public string[] UniquePropertyNames { get; init; }
        public PropertyItemStoreModel[] PropertyItems { get; init; }

        public override int Discriminator => 6;

        /// <summary>
        /// The names and snapshots are materialized in the order given. The caller must supply the
        /// two sequences aligned and of equal length.
        /// </summary>
        internal static NestedMacroElementPropertyStoreModel From(IEnumerable<string> uniqueProeprtyNames, IEnumerable<PropertyItemSnapshot> propertyItemSnapshots) => new()
        {
            UniquePropertyNames = uniqueProeprtyNames.ToArray(),
            PropertyItems = propertyItemSnapshots.Select(PropertyItemStoreModel.From).ToArray()
        };
    }
}
