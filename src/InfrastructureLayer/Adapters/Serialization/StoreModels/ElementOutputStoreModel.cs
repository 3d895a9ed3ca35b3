using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a discrete output of the device with its execution order. Discriminator 8 is written to the file and picks this type on load.
    /// </summary>
    public class ElementOutputStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public int Index { get; init; }

        public int OrderExecution { get; init; }

        public override int Discriminator => 8;

        internal static ElementOutputStoreModel From(ElementOutputSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            Index = snapshot.Index,
            OrderExecution = snapshot.OrderExecution
        };
    }
}
