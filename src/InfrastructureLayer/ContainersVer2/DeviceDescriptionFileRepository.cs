using System.Collections.Generic;
using System.IO;
using System.Threading;

using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Reads the device descriptions of the device packets in a folder. A packet is a zip archive
    /// for the current UI language ("*.en.zip"), searched in all subfolders, whose ".tag" entry
    /// describes the device.
    /// </summary>
    public class DeviceDescriptionFileRepository
    {
        /// <summary>
        /// Each description comes with the name of its packet file, so the caller can read the
        /// packet's other entries (image, firmware) from it.
        /// </summary>
        public IEnumerable<(DeviceDescription deviceDescription, string fileName)> LoadFromPath(string path)
        {
            var culture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            foreach (var fileName in Directory.GetFiles(path, $"*.{culture}.zip", SearchOption.AllDirectories))
            {
                using var packet = File.OpenRead(fileName);
                using var description = new MemoryStream();
                Zipper.Decompress(packet, description, ".tag");
                yield return (DeviceDescription.LoadDescription(description), fileName);
            }
        }
    }
}
