/*
 * Abstract base whose integer Discriminator tells concrete connector store models apart.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
    public abstract class BaseConnectorStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
