/*
 * Common base for the primitive store models. Each subclass returns a fixed discriminator
 * constant; the ones shown use 2 to 9.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public abstract class BasePrimitiveStoreModel : IDiscriminator
{
   public abstract int Discriminator { get; }
}
