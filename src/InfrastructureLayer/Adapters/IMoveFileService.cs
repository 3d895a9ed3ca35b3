/*
 * Moves a file from a source name to a destination name.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IMoveFileService
    {
        void Move(string sourceFileName, string destinationFileName);
    }
}
