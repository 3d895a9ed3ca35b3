using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a real-time clock block with its switch-on and switch-off times. Discriminator 27 is written to the file
    /// and picks this type on load.
    /// </summary>
    public class ElementClockStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public ValuePropertyClockStoreModel TimeOn { get; init; } = null!;

        public ValuePropertyClockStoreModel TimeOff { get; init; } = null!;

        public override int Discriminator => 27;

        internal static ElementClockStoreModel From(ElementClockSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            TimeOn = ValuePropertyClockStoreModel.From(snapshot.TimeOn),
            TimeOff = ValuePropertyClockStoreModel.From(snapshot.TimeOff)
        };

        public ElementClockSnapshot CreateElementSnapshot() =>
            new(ElementBlockModel.CreateElementSnapshot(), TimeOn.CreateValuePropertyClock(), TimeOff.CreateValuePropertyClock());
    }
}
