using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an input of a macro with its name. Discriminator 38 is written to the file and picks this type on load.
    /// </summary>
    public class MacroInputStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public int Index { get; init; }

        public string InputName { get; init; } = null!;

        public override int Discriminator => 38;

        internal static MacroInputStoreModel From(MacroInputSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementInputSnapshot.ElementSnapshot),
            Index = snapshot.ElementInputSnapshot.Index,
            InputName = snapshot.InputName
        };

        public MacroInputSnapshot CreateElementSnapshot() => new(new ElementInputSnapshot(ElementModel.CreateElementSnapshot(), Index), InputName);
    }
}
