/*
 * Opens every file in the directory and its subdirectories whose name ends in ".{two-letter UI
 * language}.zip", for example "*.en.zip" under an English UI. Files are opened lazily as the
 * sequence is enumerated, and the caller must dispose each stream.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    /// <inheritdoc />
    internal sealed class ReadDevicePacketFileService : IReadDevicePacketFileService
    {
        public IEnumerable<Stream> ReadFromDirectory(string directory)
        {
            var culture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            return Directory.GetFiles(directory, $"*.{culture}.zip", SearchOption.AllDirectories)
                .Select(File.OpenRead);
        }
    }
}
