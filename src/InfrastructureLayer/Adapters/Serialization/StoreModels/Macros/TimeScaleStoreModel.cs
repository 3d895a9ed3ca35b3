/*
 * Stores a TimeScale enum value as its underlying integer.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class TimeScaleStoreModel : BaseMacroPropertyStoreModel
    {
        public int Value { get; init; }

        public override int Discriminator => 1;

        internal static TimeScaleStoreModel From(TimeScale value) => new()
        {
            Value = (int)value
        };

        /// <summary>
        /// Enum.ToObject accepts any integer, so a value that is not a TimeScale member still comes
        /// back as a TimeScale.
        /// </summary>
        public TimeScale CreateTimeScale() => (TimeScale)Enum.ToObject(typeof(TimeScale), Value);
    }
}
