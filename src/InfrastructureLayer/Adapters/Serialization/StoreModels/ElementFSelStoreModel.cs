using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an FSEL block. Discriminator 22 is written to the file and picks this type on load.
    /// </summary>
    public class ElementFSelStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public override int Discriminator => 22;

        internal static ElementFSelStoreModel From(ElementSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot)
        };

        public ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
    }
}
