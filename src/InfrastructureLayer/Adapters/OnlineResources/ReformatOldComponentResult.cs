/*
 * Pairs an old component file name with the new file name it was converted to.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ReformatOldComponentResult
    {
        public string OldFileName { get; }

        public string NewFileName { get; }

        public ReformatOldComponentResult(string oldFileName, string newFileName)
        {
            OldFileName = oldFileName;
            NewFileName = newFileName;
        }
    }
}
