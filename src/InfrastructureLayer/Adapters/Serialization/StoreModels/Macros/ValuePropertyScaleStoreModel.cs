/*
 * Stores a scaled macro property as three floats and rebuilds a ValuePropertyScale from them.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class ValuePropertyScaleStoreModel : BaseMacroPropertyStoreModel
    {
        public float Value { get; init; }
        public float Minimum { get; init; }
        public float Maximum { get; init; }
        public override int Discriminator => 2;

        /// <summary>
        /// Convert.ToSingle narrows each value. For example, a double 0.1 becomes the nearest float
        /// and a null becomes 0, while a value with no numeric conversion throws.
        /// </summary>
        internal static ValuePropertyScaleStoreModel From(ValuePropertyScale property) => new ValuePropertyScaleStoreModel()
        {
            Value = Convert.ToSingle(property.Value),
            Minimum = Convert.ToSingle(property.MinValue),
            Maximum = Convert.ToSingle(property.MaxValue),
        };

        public ValuePropertyScale CreateValuePropertyScale() => new(Value, Minimum, Maximum);
    }
}
