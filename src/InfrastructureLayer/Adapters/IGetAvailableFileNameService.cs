/*
 * Returns an available file name based on the given full name.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IGetAvailableFileNameService
    {
        string Get(string fullFileName);
    }
}
