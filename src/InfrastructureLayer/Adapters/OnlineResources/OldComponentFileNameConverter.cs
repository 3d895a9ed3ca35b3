/*
 * Adds, strips and detects the "(old)" marker in a component file name.
 */
using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    internal class OldComponentFileNameConverter
    {
        internal const string OldComponentPostfix = "(old)";

        public string Add(string fileName)
        {
            // Returns only the file name: "lib/Timer.tple" becomes "Timer (old).tple"; marked
            // names pass through unchanged.
            return IsOldComponent(fileName) ? fileName : Path.GetFileNameWithoutExtension(fileName) + " " + OldComponentPostfix + Path.GetExtension(fileName);
        }

        public string Remove(string fileName)
        {
            // Also drops any directory: "lib/Timer (old).tple" becomes "Timer.tple".
            return Path.GetFileNameWithoutExtension(fileName).Replace(OldComponentPostfix, string.Empty).TrimEnd(' ') + Path.GetExtension(fileName);
        }

        public bool IsOldComponent(string fileName)
        {
            return fileName.Contains(OldComponentPostfix);
        }
    }
}
