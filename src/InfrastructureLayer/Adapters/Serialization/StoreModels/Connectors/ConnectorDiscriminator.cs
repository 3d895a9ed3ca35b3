/*
 * Connector kinds: None 0, Simple 1, Feedback 2.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
    public enum ConnectorDiscriminator
    {
        None,
        Simple,
        Feedback
    }
}
