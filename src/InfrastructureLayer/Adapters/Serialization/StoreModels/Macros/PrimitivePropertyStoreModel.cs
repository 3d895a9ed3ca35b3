/*
 * Wraps a single value of type T as a macro property store model with discriminator 5.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class PrimitivePropertyStoreModel<T> : BaseMacroPropertyStoreModel
    {
        public T Value { get; init; }

        /// <summary>
        /// The tag is 5 whatever T is. MacroPropertyTranslator only creates and reads the bool
        /// form.
        /// </summary>
        public override int Discriminator => 5;

        internal static PrimitivePropertyStoreModel<T> From(T value) => new()
        {
            Value = value
        };
    }
}
