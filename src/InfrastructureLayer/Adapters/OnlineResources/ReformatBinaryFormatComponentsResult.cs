/*
 * Names one old-format component file that the reformat processor converted and loaded
 * successfully.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ReformatBinaryFormatComponentsResult
    {
        public string OldComponentFileName { get; }

        public ReformatBinaryFormatComponentsResult(string oldComponentFileName)
        {
            OldComponentFileName = oldComponentFileName;
        }
    }
}
