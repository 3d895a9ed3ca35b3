/*
 * Load targets numbered from 1, so zero names no member.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public enum LoadDestination
    {
        ToProject = 1,
        ToLibrary
    }
}
