/*
 * Exposes an int discriminator that identifies the implementing object's kind.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    public interface IDiscriminator
    {
        int Discriminator { get; }

    }
}
