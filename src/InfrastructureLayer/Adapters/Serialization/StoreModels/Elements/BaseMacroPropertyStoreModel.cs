/*
 * Abstract root for stored macro property values, whose subtypes each give their own
 * Discriminator.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public abstract class BaseMacroPropertyStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
