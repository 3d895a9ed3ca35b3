/*
 * Stores a list of property-control items as three parallel string arrays, one per item field, and
 * rebuilds the list from them.
 */
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class ListPropertiesControlItemsStoreModel : Elements.BaseMacroPropertyStoreModel
    {
        public string[] OldDisplayNames { get; init; }
        public string[] NewDisplayNames { get; init; }
        public string[] Names { get; init; }

        /// <summary>
        /// Tag 4 marks this subtype of BaseMacroPropertyStoreModel. The other macro property models
        /// here use 1, 5, 6 and 7.
        /// </summary>
        public override int Discriminator => 4;

        /// <summary>
        /// All three arrays are filled from the same list in the same order, so index i in each
        /// array describes the same item.
        /// </summary>
        internal static ListPropertiesControlItemsStoreModel From(List<ListPropertiesControl.Item> listPropertyControlItems) => new()
        {
            OldDisplayNames = listPropertyControlItems.Select(item => item.OldDisplayName).ToArray(),
            NewDisplayNames = listPropertyControlItems.Select(item => item.NewDisplayName).ToArray(),
            Names = listPropertyControlItems.Select(item => item.Name).ToArray()
        };

        /// <summary>
        /// The loop runs over OldDisplayNames and reads Names[i] and NewDisplayNames[i] at the same
        /// index. If either of those arrays is shorter, this throws IndexOutOfRangeException.
        /// </summary>
        public List<ListPropertiesControl.Item> CreateListPropertyControlItems() => OldDisplayNames.Select((item, i) => new ListPropertiesControl.Item(Names[i], item, NewDisplayNames[i])).ToList();
    }
}
