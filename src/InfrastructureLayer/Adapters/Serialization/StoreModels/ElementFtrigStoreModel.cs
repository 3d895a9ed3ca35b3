using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an FTRIG block. Discriminator 14 is written to the file and picks this type on load.
    /// </summary>
    public class ElementFtrigStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public override int Discriminator => 14;

        internal static ElementFtrigStoreModel From(ElementBlockSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot)
        };

        public ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
    }
}
