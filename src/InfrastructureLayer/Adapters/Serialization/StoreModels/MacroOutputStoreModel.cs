using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an output of a macro with its name. Discriminator 39 is written to the file and picks this type on load.
    /// </summary>
    public class MacroOutputStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public int Index { get; init; }

        public int OrderExecution { get; init; }

        public string OutputName { get; init; } = null!;

        public override int Discriminator => 39;

        internal static MacroOutputStoreModel From(MacroOutputSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementOutputSnapshot.ElementSnapshot),
            Index = snapshot.ElementOutputSnapshot.Index,
            OrderExecution = snapshot.ElementOutputSnapshot.OrderExecution,
            OutputName = snapshot.OutputName
        };

        public MacroOutputSnapshot CreateElementSnapshot() => new(new ElementOutputSnapshot(ElementModel.CreateElementSnapshot(), Index, OrderExecution), OutputName);
    }
}
