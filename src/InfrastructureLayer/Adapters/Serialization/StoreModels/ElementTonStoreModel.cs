/*
 * Maps a TON timer snapshot to its stored form and back. The block part goes through
 * ElementBlockStoreModel, the time scale goes through TimeScaleStoreModel, and the impulse time is
 * copied unchanged.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a TON timer with its time. Discriminator 12 is written to the file and picks this type on load.
    /// </summary>
    public class ElementTonStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        /// <summary>
        /// The float time is stored without its unit; it is read back against TimeScale, which
        /// travels with it in both directions.
        /// </summary>
        public float ImpulseTime { get; init; }

        public TimeScaleStoreModel TimeScale { get; init; } = null!;

        /// <summary>
        /// TOF and TP stores share this exact field layout, so this number alone tells a TON apart
        /// from them in stored data.
        /// </summary>
        public override int Discriminator => 12;

        internal static ElementTonStoreModel From(ElementTonSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            ImpulseTime = snapshot.ImpulseTime,
            TimeScale = TimeScaleStoreModel.From(snapshot.TimeScale)
        };

        public ElementTonSnapshot CreateElementSnapshot() => new(ElementBlockModel.CreateElementSnapshot(), ImpulseTime, TimeScale.CreateTimeScale());
    }
}
