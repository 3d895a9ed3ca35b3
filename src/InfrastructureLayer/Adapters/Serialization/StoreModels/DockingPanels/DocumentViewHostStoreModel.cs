namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Stored form of the zone that shows the document view; it comes back as a plain zone with its children.
    /// </summary>
    public class DocumentViewHostStoreModel : BaseDockZoneStoreModel
    {
        public DockZoneStoreModel DockZoneModel { get; init; }

        public override int Discriminator => (int)DockZoneDiscriminator.DocumentViewHost;
    }
}
