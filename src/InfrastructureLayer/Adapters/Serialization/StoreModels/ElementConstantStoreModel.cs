using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a constant with its value. Discriminator 29 is written to the file and picks this type on load.
    /// </summary>
    public class ElementConstantStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public object Value { get; init; }

        public uint Version { get; init; }

        public override int Discriminator => 29;

        internal static ElementConstantStoreModel From(ElementConstantSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            Value = snapshot.Value,
            Version = snapshot.Version
        };

        public ElementConstantSnapshot CreateElementSnapshot() => new(ElementModel.CreateElementSnapshot(), Value, Version);
    }
}
