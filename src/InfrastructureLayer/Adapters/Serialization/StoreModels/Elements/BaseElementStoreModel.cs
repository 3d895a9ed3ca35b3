/*
 * Base for element store models; each subclass supplies its own integer Discriminator.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

public abstract class BaseElementStoreModel : IDiscriminator
{
  public abstract int Discriminator { get; }
}
