/*
 * Copies a project file into a version-named backup folder next to it, optionally telling the user
 * where the copy goes.
 */
using System;
using System.IO;
using Owen.General;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public sealed class SaveProjectAsBackupService
    {
        /// <summary>
        /// Prefix for the backup folder name; the version's major and minor numbers are appended.
        /// </summary>
        internal const string BackupFilderName = "Backup_v";
        private readonly ICopyFileService _saveToFile;

        public SaveProjectAsBackupService(ICopyFileService saveToFileService)
        {
            // A missing copy service is rejected at construction rather than at the first backup.
            _saveToFile = saveToFileService ??
                throw new ArgumentNullException(nameof(saveToFileService));
        }

        public void SaveByVersion(Version openedDocumentVersion,
                                  string fileDocument,
                                  IMessageAdapter informationMessageAdapter)
        {
            // For version 2.5 and file C:\p\a.prj the folder is C:\p\Backup_v2.5; build and
            // revision numbers are ignored, so all 2.5.x versions share one folder.
            var backupFileDir = Path.Combine(Path.GetDirectoryName(fileDocument),
                                             BackupFilderName +
                                             openedDocumentVersion.Major +
                                             "." +
                                             openedDocumentVersion.Minor);
            // The message is shown only when the adapter is in prompt mode; the copy is made
            // either way.
            if (informationMessageAdapter.IsPrompt)
            {
                informationMessageAdapter.WriteInformationMessage(
                    string.Format(Resources.ProjectCopyWillSaveToBackup, backupFileDir));
            }
            _saveToFile.CopyIfNotExistOrDifferentLastWriteTime(fileDocument, backupFileDir);
        }
    }
}
