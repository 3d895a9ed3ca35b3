/*
 * Abstract root for stored style models, whose subtypes each supply their own fixed Discriminator
 * number.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    public abstract class BaseStyleStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
