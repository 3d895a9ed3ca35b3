using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a compare function (SEL, LIMIT, RANGE, CMP); its FbType tells which block it is. Discriminator 21 is written to the file and picks this type on load.
    /// </summary>
    public class ElementCompareFunctionStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public override int Discriminator => 21;

        internal static ElementCompareFunctionStoreModel From(ElementSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot)
        };

        public ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
    }
}
