/*
 * Stores a clock property as a binary-encoded date, an integer mask and a flag that says whether
 * the mask is used.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class ValuePropertyClockStoreModel : BaseMacroPropertyStoreModel
    {
        public long Date { get; init; }
        public int Mask { get; init; }
        public bool UsingMask { get; init; }
        public override int Discriminator => 7;

        /// <summary>
        /// DateTime.ToBinary keeps the Kind of the date, so FromBinary gives back a local, UTC or
        /// unspecified date to match what was saved.
        /// </summary>
        internal static ValuePropertyClockStoreModel From(ValuePropertyClock property) => new()
        {
            Date = property.Date.ToBinary(),
            Mask = (int)property.Mask,
            UsingMask = property.UsingMask,
        };

        /// <summary>
        /// UsingMask goes to the constructor. Mask is set in the initializer, which runs
        /// afterwards, so the stored mask overrides anything the constructor set.
        /// </summary>
        public ValuePropertyClock CreateValuePropertyClock() => new(DateTime.FromBinary(Date), UsingMask)
        {
            Mask = (ValuePropertyClock.UseMask)Enum.ToObject(typeof(ValuePropertyClock.UseMask), Mask)
        };
    }
}
