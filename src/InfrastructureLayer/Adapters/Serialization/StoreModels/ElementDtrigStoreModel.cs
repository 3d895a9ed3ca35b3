using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a DTRIG block. Discriminator 17 is written to the file and picks this type on load.
    /// </summary>
    public class ElementDtrigStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public override int Discriminator => 17;

        internal static ElementDtrigStoreModel From(ElementBlockSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot)
        };

        public ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
    }
}
