using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an RTRIG block. Discriminator 13 is written to the file and picks this type on load.
    /// </summary>
    public class ElementRtrigStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public override int Discriminator => 13;

        internal static ElementRtrigStoreModel From(ElementBlockSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot)
        };

        public ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
    }
}
