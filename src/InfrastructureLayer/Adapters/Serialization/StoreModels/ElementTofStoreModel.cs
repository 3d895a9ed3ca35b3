/*
 * Maps a TOF timer snapshot to its stored form and back. The block part goes through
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
    /// Stored form of a TOF timer with its time. Discriminator 10 is written to the file and picks this type on load.
    /// </summary>
    public class ElementTofStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        /// <summary>
        /// The float time only has meaning together with TimeScale, which both From and
        /// CreateElementSnapshot carry alongside it.
        /// </summary>
        public float ImpulseTime { get; init; }

        public TimeScaleStoreModel TimeScale { get; init; } = null!;

        /// <summary>
        /// TON and TP stores have the same fields, so this number is the only stored difference
        /// between the three timers.
        /// </summary>
        public override int Discriminator => 10;

        internal static ElementTofStoreModel From(ElementTofSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            ImpulseTime = snapshot.ImpulseTime,
            TimeScale = TimeScaleStoreModel.From(snapshot.TimeScale)
        };

        public ElementTofSnapshot CreateElementSnapshot() => new(ElementBlockModel.CreateElementSnapshot(), ImpulseTime, TimeScale.CreateTimeScale());
    }
}
