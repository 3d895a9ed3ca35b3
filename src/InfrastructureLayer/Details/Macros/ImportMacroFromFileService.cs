/*
 * Lets the user pick a macro file and passes an open read stream of it to the caller's action, all
 * under a marquee progress form. A ".tpl" file of the binary format is first converted by
 * ConvertAsync, and the stream is then opened on the converted ".tple" file instead. A success or
 * failure message box follows; a cancellation reaches the caller with no message.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Macros
{
    /// <summary>
    /// Imports a macro file the user picks. A file of the old binary format (".tpl") is first converted to a free
    /// ".tple" name beside it, and the old file is then moved aside to "name (old).tpl", as device templates are.
    /// </summary>
    public sealed class ImportMacroFromFileService : IImportMacroFromFileService
    {
        /// <summary>
        /// Parent of the dialog and the message boxes; unlike the services, it is not checked for
        /// null.
        /// </summary>
        private readonly IWin32Window _owner;
        private readonly IShowProgressForm _showProgressForm;
        private readonly IGetAvailableFileNameService _getAvailableFileNameService;
        private readonly IMoveFileService _moveFileService;
        /// <summary>
        /// Made here rather than passed in, so it always runs the external converter.
        /// </summary>
        private readonly IRunProjectJsonConverter _runProjectJsonConverter = new RunProjectJsonConverter();

        public ImportMacroFromFileService(IWin32Window owner, IShowProgressForm showProgressForm,
            IGetAvailableFileNameService getAvailableFileNameService, IMoveFileService moveFileService)
        {
            _owner = owner;
            _showProgressForm = showProgressForm ?? throw new ArgumentNullException(nameof(showProgressForm));
            _getAvailableFileNameService = getAvailableFileNameService ?? throw new ArgumentNullException(nameof(getAvailableFileNameService));
            _moveFileService = moveFileService ?? throw new ArgumentNullException(nameof(moveFileService));
        }

        /// <summary>Does nothing when the user closes the dialog without a file; a failure is shown to the user.</summary>
        public async Task Import(Func<FileStream, Task> action)
        {
            string fileName;
            // The dialog is disposed before any work starts; only the chosen name is kept.
            using (var dialog = new OpenFileDialog
            {
                Title = Resources.ImportTooltip,
                Filter = Resources.String17 + " (*.tple;*.tpl)|*.tple;*.tpl|" + Resources.String15 + " (*.*)|*.*"
            })
            {
                if (dialog.ShowDialog(_owner) != DialogResult.OK)
                    return;
                fileName = dialog.FileName;
            }

            try
            {
                var progressViewModel = new ProgressViewModel { Text = Resources.ReformatProject_Progress, IsMarqueStyle = true };
                await _showProgressForm.Show(progressViewModel, Brand.Current.AppTitle, async () =>
                {
                    // The lambda reassigns fileName, so after a conversion the stream is opened on
                    // the new ".tple" file.
                    if (new DetermineStorageFormat().DetermineByMacroTemplateFileName(fileName) == StorageFormat.Binary)
                        fileName = await ConvertAsync(fileName);
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        await action(stream);
                });
                // Shown only after the action's task has finished without throwing.
                MessageBoxEx.Show(Resources.String19, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, _owner);
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                // GetBaseException gives the innermost message, for example the converter's
                // missing-file error rather than a wrapper.
                MessageBoxEx.Show(Resources.String20 + "<br/><br/>" + exception.GetBaseException().Message, Brand.Current.AppTitle,
                    MessageBoxButtons.OK, OwenSystemImages.Exclamation, _owner);
            }
        }

        private async Task<string> ConvertAsync(string oldFileName)
        {
            // For "C:\m\a.tpl" the service is asked for "C:\m\a.tple".
            var newFileName = _getAvailableFileNameService.Get(Path.ChangeExtension(oldFileName, ".tple"));
            await _runProjectJsonConverter.Run(oldFileName, newFileName);
            // Runs only if the conversion did not throw, so a failed conversion leaves the old
            // file in place. For example, "C:\m\a.tpl" is moved to the name the service gives for
            // "C:\m\a (old).tpl".
            _moveFileService.Move(oldFileName, _getAvailableFileNameService.Get(Path.Combine(Path.GetDirectoryName(oldFileName) ?? string.Empty,
                Path.GetFileNameWithoutExtension(oldFileName) + " (old)" + Path.GetExtension(oldFileName))));
            return newFileName;
        }
    }
}
