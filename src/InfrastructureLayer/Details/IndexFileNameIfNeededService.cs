/*
 * Returns the path unchanged if no file exists there. Otherwise it inserts " (n)" before the
 * extension and increases n until the name is free; for example, with report.txt and report
 * (1).txt present, it returns report (2).txt. Get simply calls Index.
 */
#region Using Directives

using System.IO;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public class IndexFileNameIfNeededService : IIndexFileNameIfNeededService, IGetAvailableFileNameService
    {
        public string Get(string fullFileName) => Index(fullFileName);


        public string Index(string sourceFileName)
        {
            var sourceDirectory = Path.GetDirectoryName(sourceFileName) ?? throw new InvalidOperationException();
            var indexSource = Path.GetFileNameWithoutExtension(sourceFileName);
            var extension = Path.GetExtension(sourceFileName);
            var consecutive = 1;
            while (File.Exists(sourceFileName))
            {
                sourceFileName = Path.Combine(sourceDirectory, $"{indexSource} ({consecutive}){extension}");
                consecutive++;
            }

            return sourceFileName;
        }
    }
}
