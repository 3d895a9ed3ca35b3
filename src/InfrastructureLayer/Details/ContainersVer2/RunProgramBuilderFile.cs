/*
 * Produces a compiled program by running an external builder executable and reading back the file
 * it writes. Run checks the system and its builder file name and removes any old default.prg from
 * the output folder. It then starts the builder hidden in the builder's own folder, waits for it
 * to exit, and treats a missing default.prg as a failed build. The file's bytes are read through
 * the injected read service and wrapped with the system into a PrgFile.
 */
using System.Diagnostics;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    internal class RunProgramBuilderFile : IRunProgramBuilderFile
    {
        private const string GeneratingFileName = "default.prg";
        private const string LogFileName = "Logic.log";
        private readonly IReadFromFileService _readFromFile;

        public RunProgramBuilderFile(IReadFromFileService readFromFile)
        {
            _readFromFile = readFromFile;
        }

        public async Task<PrgFile> Run(ContainersVer2System containersVer2System)
        {
            if (containersVer2System is null)
                throw new ArgumentNullException(nameof(containersVer2System));

            if (String.IsNullOrWhiteSpace(containersVer2System.ProgramBuilderFileName))
                throw new InvalidOperationException();

            var executingFilePath = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, containersVer2System.ProgramBuilderFileName);
            var generatingFilePath = Path.Combine(OwenLogicFolderPath.OwenLogicOutputPath, GeneratingFileName);

            // Success is judged only by the output file existing after the build, so the old one
            // is removed first, and Run stops if it is still there.
            if (File.Exists(generatingFilePath))
            {
                File.Delete(generatingFilePath);
                if (File.Exists(generatingFilePath))
                {
                    throw new InvalidOperationException(string.Format(Resources.FileWasNotDeleted, generatingFilePath));
                }
            }

            // The blocking wait for the builder runs as a separate task so the caller's thread is
            // not held.
            string result = await Task.Factory.StartNew(() =>
            {
                var startInfo = new ProcessStartInfo(executingFilePath, " > Logic.log")
                {
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(executingFilePath) ?? throw new InvalidOperationException(),
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(startInfo))
                {
                    // Process.Start can return null; then there is nothing to wait on and the file
                    // check alone decides.
                    process?.WaitForExit();
                }

                if (!File.Exists(generatingFilePath))
                {
                    throw new InvalidOperationException(String.Format(Resources.ProjectWasNotCompiled, LogFileName));
                }

                return generatingFilePath;
            });

            byte[] bytes = await _readFromFile.Read(result, async stream =>
            {
                var buffer = new byte[stream.Length];
                stream.Position = 0;
                // A single ReadAsync must fill the whole buffer; a shorter read throws
                // InvalidOperationException.
                if(await stream.ReadAsync(buffer, 0, buffer.Length) !=  stream.Length)
                    throw new InvalidOperationException();
                return buffer;
            });

            return PrgFile.From(bytes, containersVer2System);
        }
    }
}
