using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an SR trigger. Discriminator 16 is written to the file and picks this type on load.
    /// </summary>
    public class ElementSrStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public override int Discriminator => 16;

        internal static ElementSrStoreModel From(ElementBlockSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot)
        };

        public ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
    }
}
