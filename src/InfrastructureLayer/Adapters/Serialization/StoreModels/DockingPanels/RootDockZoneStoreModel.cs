namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Stored form of the root zone of a panel container; it comes back as a plain zone with its children.
    /// </summary>
    public class RootDockZoneStoreModel : BaseDockZoneStoreModel
    {
        public DockZoneStoreModel DockZoneModel { get; init; }

        public override int Discriminator => (int)DockZoneDiscriminator.RootDockZone;
    }
}
