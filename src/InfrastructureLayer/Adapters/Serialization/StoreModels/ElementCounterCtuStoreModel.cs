using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a CTU counter with its final value. Discriminator 26 is written to the file and picks this type on load.
    /// </summary>
    public class ElementCounterCtuStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public bool IsUseRetain { get; init; }

        public float FinalValue { get; init; }

        public override int Discriminator => 26;

        internal static ElementCounterCtuStoreModel From(ElementCounterCtSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            IsUseRetain = snapshot.IsUseRetain,
            FinalValue = snapshot.FinalValue
        };

        public ElementCounterCtSnapshot CreateElementSnapshot() => new(ElementBlockModel.CreateElementSnapshot(), IsUseRetain, FinalValue);
    }
}
