/*
 * Device difference kinds: None 0, Container 1, Linker 2.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels
{
    public enum DeviceDifferencesDiscriminator
    {
        None,
        Container,
        Linker
    }
}
