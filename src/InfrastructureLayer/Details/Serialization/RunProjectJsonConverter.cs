using System.Diagnostics;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Serialization
{
    /// <summary>
    /// Runs the external project converter that rewrites a file of the old binary format as JSON
    /// at the destination path.
    /// </summary>
    public sealed class RunProjectJsonConverter : IRunProjectJsonConverter
    {
        private const string ConverterFileName = "ProjectJsonConverter.exe";

        public async Task Run(string fileName, string destinationFileName, IMessageAdapter messageAdapter = null)
        {
            try
            {
                await Task.Run(() =>
                {
                    // The source and destination are passed quoted, in that order.
                    var startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConverterFileName),
                        "\"" + fileName + "\" \"" + destinationFileName + "\"")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                    };

                    using (var process = Process.Start(startInfo))
                    {
                        process?.WaitForExit();
                    }

                    // Only a written destination file proves that the conversion succeeded.
                    if (!File.Exists(destinationFileName))
                    {
                        throw new FileNotFoundException(null, destinationFileName);
                    }
                });
            }
            catch (Exception exception)
            {
                messageAdapter?.WriteMessage(exception, fileName);
                throw;
            }
        }
    }
}
