/*
 * Copies a file into a directory, creating the directory if needed, and skips the copy only when a
 * file of the same name there has the same UTC last-write time.
 */
using System;
using System.IO;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class CopyFileService : ICopyFileService
    {
        public void CopyIfNotExistOrDifferentLastWriteTime(string fileSource, string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var destinationPath = Path.Combine(directory, Path.GetFileName(fileSource));

            // Any difference, older or newer, makes the copy overwrite the target.
            if (!File.Exists(destinationPath) ||
                File.GetLastWriteTimeUtc(destinationPath).CompareTo(File.GetLastWriteTimeUtc(fileSource)) != 0)
            {
                File.Copy(fileSource, destinationPath, overwrite: true);
            }
        }
    }
}
