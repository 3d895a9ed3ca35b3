/*
 * Abstract base for stored device differences; each subclass returns a constant Discriminator, as
 * ContainerChangesStoreModel returns 1.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences
{
    public abstract class BaseDeviceDifferencesStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
