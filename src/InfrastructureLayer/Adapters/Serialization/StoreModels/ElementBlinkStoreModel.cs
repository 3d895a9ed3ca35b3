/*
 * Maps a BLINK block snapshot to its stored form and back. The shared block part goes through
 * ElementBlockStoreModel, each of the two times keeps its own TimeScaleStoreModel, and the float
 * time values are copied unchanged.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a BLINK block with its on and off times. Discriminator 9 is written to the file and picks this type on load.
    /// </summary>
    public class ElementBlinkStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public float TimeOn { get; init; }

        /// <summary>
        /// The on and off times each carry their own scale, so each time value is read against its
        /// own scale, not a common one.
        /// </summary>
        public TimeScaleStoreModel TimeOnScale { get; init; } = null!;

        public float TimeOff { get; init; }

        public TimeScaleStoreModel TimeOffScale { get; init; } = null!;

        public override int Discriminator => 9;

        internal static ElementBlinkStoreModel From(ElementBlinkSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            TimeOn = snapshot.TimeOn,
            TimeOnScale = TimeScaleStoreModel.From(snapshot.TimeOnScale),
            TimeOff = snapshot.TimeOff,
            TimeOffScale = TimeScaleStoreModel.From(snapshot.TimeOffScale)
        };

        /// <summary>
        /// Arguments go in the order block, on time, on scale, off time, off scale. A property left
        /// null by the stored data makes this call throw.
        /// </summary>
        public ElementBlinkSnapshot CreateElementSnapshot() => new(ElementBlockModel.CreateElementSnapshot(), TimeOn, TimeOnScale.CreateTimeScale(), TimeOff, TimeOffScale.CreateTimeScale());
    }
}
