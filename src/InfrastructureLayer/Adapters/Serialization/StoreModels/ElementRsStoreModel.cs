using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an RS trigger. Discriminator 15 is written to the file and picks this type on load.
    /// </summary>
    public class ElementRsStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public override int Discriminator => 15;

        internal static ElementRsStoreModel From(ElementBlockSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot)
        };

        public ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
    }
}
