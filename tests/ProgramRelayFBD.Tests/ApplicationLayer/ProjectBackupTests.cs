using System;
using System.IO;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.AddOns;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Details;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// A project saved by an older version is copied, before it is opened, into a backup folder
    /// beside it named by that version's major and minor numbers; a copy that is already there and
    /// as new is kept.
    /// </summary>
    public class ProjectBackupTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "backup-tests-" + Guid.NewGuid().ToString("N"));

        public ProjectBackupTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void SaveByVersion_CopiesTheProjectIntoTheFolderOfItsVersion()
        {
            var project = Path.Combine(_folder, "pump.owl");
            File.WriteAllText(project, "v1");
            var savedAt = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(project, savedAt);
            var service = new SaveProjectAsBackupService(new CopyFileService());
            var messages = new NotifyOnError(new EventAggregator(null, null));

            service.SaveByVersion(new Version(1, 5, 7), project, messages);

            var backup = Path.Combine(_folder, "Backup_v1.5", "pump.owl");
            Assert.Equal("v1", File.ReadAllText(backup));

            // The backup is as new as the project, so it is not written again.
            File.WriteAllText(backup, "kept");
            File.SetLastWriteTimeUtc(backup, savedAt);
            service.SaveByVersion(new Version(1, 5, 9), project, messages);
            Assert.Equal("kept", File.ReadAllText(backup));
        }
    }
}
