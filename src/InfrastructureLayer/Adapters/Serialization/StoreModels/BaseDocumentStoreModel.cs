/*
 * Base for document store models; each subclass supplies its own integer Discriminator.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

public abstract class BaseDocumentStoreModel : IDiscriminator
{
  public abstract int Discriminator { get; }
}
