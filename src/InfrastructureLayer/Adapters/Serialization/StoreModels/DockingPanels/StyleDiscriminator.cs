/*
 * Style kinds; None is the only member, with value 0.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    public enum StyleDiscriminator
    {
        None
    }
}
