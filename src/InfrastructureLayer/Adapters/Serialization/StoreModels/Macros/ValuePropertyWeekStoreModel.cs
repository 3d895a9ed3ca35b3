/*
 * Stores a ValuePropertyWeek as the integer of its value and rebuilds one from it.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{

    public class ValuePropertyWeekStoreModel : BaseMacroPropertyStoreModel
    {
        public int Value { get; init; }

        public override int Discriminator => 8;

        internal static ValuePropertyWeekStoreModel From(ValuePropertyWeek property) => new ValuePropertyWeekStoreModel()
        {
            Value = (int)property.Value
        };

        /// <summary>
        /// Enum.ToObject turns the integer back into a boxed ElementClockWeek.Week, which is what
        /// the constructor receives.
        /// </summary>
        public ValuePropertyWeek CreateValuePropertyWeek() => new(Enum.ToObject(typeof(ElementClockWeek.Week), Value));
    }
}
