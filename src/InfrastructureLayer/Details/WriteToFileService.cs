/*
 * Writes data to files asynchronously, either as raw bytes or as lines of text in the Windows-1251
 * code page.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    internal sealed class WriteToFileService : IWriteToFileService
    {
        #region Implementation of IWriteToFileService

        /// <inheritdoc />
        public async Task WriteAsync(byte[] data, string fileName)
        {
            // File.Create creates the file or truncates an existing one, so earlier content is
            // lost; the using block closes the stream after the write completes.
            using (var file = File.Create(fileName))
            {
                await file.WriteAsync(data, 0, data.Length);
            }
        }

        /// <inheritdoc />
        public async Task WriteAsync(System.Collections.Generic.IEnumerable<string> strings, string fileName)
        {
            // Each string becomes one line ending with the writer's line terminator, and an empty
            // sequence leaves an empty file. Disposing the writer flushes the buffered text before
            // the file closes.
            using (var file = File.Create(fileName))
            using (var writer = new StreamWriter(file, Encoding.GetEncoding(1251)))
            {
                foreach (var @string in strings)
                {
                    await writer.WriteLineAsync(@string);
                }
            }
        }
        #endregion
    }
}
