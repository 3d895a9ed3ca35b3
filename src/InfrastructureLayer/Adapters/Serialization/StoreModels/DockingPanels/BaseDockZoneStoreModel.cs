/*
 * Abstract root for stored dock zones, whose subtypes each report a fixed Discriminator number.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    public abstract class BaseDockZoneStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
