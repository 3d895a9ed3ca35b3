using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a conversion (TO_BIT, TO_INT, TO_FLOAT); its FbType tells which block it is. Discriminator 24 is written to the file and picks this type on load.
    /// </summary>
    public class ElementConvertationStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public override int Discriminator => 24;

        internal static ElementConvertationStoreModel From(ElementSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot)
        };

        public ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
    }
}
