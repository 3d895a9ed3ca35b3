using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an arithmetic function. Discriminator 19 is written to the file and picks this type on load.
    /// </summary>
    public class ElementAriphmeticStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public override int Discriminator => 19;

        internal static ElementAriphmeticStoreModel From(ElementSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot)
        };

        public ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
    }
}
