using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a discrete input of the device. Discriminator 4 is written to the file and picks this type on load.
    /// </summary>
    public class ElementInputStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public int Index { get; init; }

        public override int Discriminator => 4;

        internal static ElementInputStoreModel From(ElementInputSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            Index = snapshot.Index
        };
    }
}
