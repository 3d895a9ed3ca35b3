/*
 * Document kinds: None 0, Project 1, Macro 2, Screen 3.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    public enum DocumentDiscriminator
    {
        None,
        Project,
        Macro,
        Screen
    }
}
