namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    /// <summary>
    /// Base of the stored device interfaces; Discriminator selects the concrete interface type on load.
    /// </summary>
    public abstract class BaseInterfaceStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
