/*
 * Stores both ValueProperty and ValuePropertyEx as an untyped value, minimum and maximum, with
 * Version telling which class the data came from.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{

    public class ValuePropertyStoreModel : BaseMacroPropertyStoreModel
    {
        /// <summary>
        /// Set to 0 from a ValueProperty and 1 from a ValuePropertyEx. Both share Discriminator 3,
        /// so whatever chooses between CreateValueProperty and CreateValuePropertyEx must read this
        /// field.
        /// </summary>
        public int Version { get; init; }
        public object Value { get; init; }
        public object Minimum { get; init; }
        public object Maximum { get; init; }
        public override int Discriminator => 3;

        internal static ValuePropertyStoreModel From(ValueProperty property) => new ValuePropertyStoreModel()
        {
            Version = 0,
            Value = property.Value,
            Minimum = property.MinValue,
            Maximum = property.MaxValue
        };
        internal static ValuePropertyStoreModel From(ValuePropertyEx property) => new ValuePropertyStoreModel()
        {
            Version = 1,
            Value = property.Value,
            Minimum = property.MinValue,
            Maximum = property.MaxValue
        };

        /// <summary>
        /// Neither factory checks Version.
        /// </summary>
        public ValueProperty CreateValueProperty() => new(Value, Minimum, Maximum);
        public ValuePropertyEx CreateValuePropertyEx() => new(Value, Minimum, Maximum);
    }
}
