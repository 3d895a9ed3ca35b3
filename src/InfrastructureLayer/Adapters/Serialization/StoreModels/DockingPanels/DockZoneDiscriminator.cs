/*
 * Dock zone host kinds, numbered in declaration order from None at 0 to DockZone at 6.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    public enum DockZoneDiscriminator
    {
        None,
        ControlHost,
        DockingPanelHost,
        DocumentHost,
        DocumentViewHost,
        RootDockZone,
        DockZone
    }
}
