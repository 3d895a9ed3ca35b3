using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a bit function (EXTRACT, PUTBIT, DECODE); its FbType tells which block it is. Discriminator 20 is written to the file and picks this type on load.
    /// </summary>
    public class ElementBitFunctionStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public override int Discriminator => 20;

        internal static ElementBitFunctionStoreModel From(ElementSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot)
        };

        public ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
    }
}
