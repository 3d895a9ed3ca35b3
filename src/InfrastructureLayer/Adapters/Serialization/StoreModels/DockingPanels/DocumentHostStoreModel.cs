namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Stored form of the zone that holds the documents; it comes back as a plain zone with its children.
    /// </summary>
    public class DocumentHostStoreModel : BaseDockZoneStoreModel
    {
        public DockZoneStoreModel DockZoneModel { get; init; }

        public override int Discriminator => (int)DockZoneDiscriminator.DocumentHost;
    }
}
