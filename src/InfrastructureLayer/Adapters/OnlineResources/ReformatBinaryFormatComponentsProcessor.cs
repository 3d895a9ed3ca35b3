/*
 * Converts old-format component files into the current format one by one, loads each converted
 * file into the component library presenter and streams back the names that succeeded. Handle
 * works through all macro files and then all device files, updating the presenter's progress bar
 * before each one and hiding it after the last. Each file goes through the JSON converter to a
 * destination path passed through the index service, and a failure is written to the presenter's
 * log instead of stopping the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public sealed class ReformatBinaryFormatComponentsProcessor : ICommandAsyncEnumeratorProcessor<ReformatBinaryFormatComponentsCommand, ReformatBinaryFormatComponentsResult>
    {
        private readonly IRunProjectJsonConverter _runProjectJsonConverter;
        private readonly IComponentLibraryPresenter _presenter;
        private readonly IIndexFileNameIfNeededService _indexFileNameIfNeeded;

        public ReformatBinaryFormatComponentsProcessor(IRunProjectJsonConverter runProjectJsonConverter, IComponentLibraryPresenter presenter, IIndexFileNameIfNeededService indexFileNameIfNeeded)
        {
            _runProjectJsonConverter = runProjectJsonConverter;
            _presenter = presenter;
            _indexFileNameIfNeeded = indexFileNameIfNeeded;
        }

        public async IAsyncEnumerable<ReformatBinaryFormatComponentsResult> Handle(ReformatBinaryFormatComponentsCommand command,
            [EnumeratorCancellationAttribute] CancellationToken token = default)
        {
            // When both lists are empty the loops never run, so the division below never sees a
            // zero count.
            int allComponents = command.DeviceComponentFiles.Length + command.MacroComponentFiles.Length;
            int processedComponents = 0;

            foreach (string oldComponent in command.MacroComponentFiles)
            {
                // Percent of files started, rounded to nearest: with 3 files the values are
                // (int)(33.33+0.5)=33, (int)(66.67+0.5)=67 and (int)(100+0.5)=100.
                _presenter.SetProgressValue((int) (++processedComponents * 100.0 / allComponents + 0.5), Resources.ReformatLibraryComponents);

                // Only successful conversions are yielded; failed ones are only logged.
                if (await LoadOldMacroComponent(oldComponent, token))
                    yield return new ReformatBinaryFormatComponentsResult(oldComponent);
            }

            foreach (string oldComponent in command.DeviceComponentFiles)
            {
                _presenter.SetProgressValue((int) (++processedComponents * 100.0 / allComponents + 0.5), Resources.ReformatLibraryComponents);

                if (await LoadOldDeviceTemplateComponent(oldComponent, token))
                    yield return new ReformatBinaryFormatComponentsResult(oldComponent);
            }

            _presenter.HideProgress();
        }

        private async Task<bool> LoadOldMacroComponent(string oldMacroFile, CancellationToken token)
        {
            // Checked outside the try, so cancellation reaches the caller as an
            // OperationCanceledException instead of being logged as a conversion error.
            token.ThrowIfCancellationRequested();

            // Macros get the .tple extension, and the resulting path goes through Index before it
            // is used.
            string destinationFile = _indexFileNameIfNeeded.Index(Path.ChangeExtension(oldMacroFile, ".tple"));

            try
            {
                await _runProjectJsonConverter.Run(oldMacroFile, destinationFile);

                await _presenter.LoadMacroComponent(destinationFile);

                _presenter.AddSuccess(string.Format(Resources.ComponentConverted, oldMacroFile));

                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                _presenter.AddErrorToLog(string.Format(Resources.UnAutorizedDirectory, Path.GetDirectoryName(destinationFile)));
            }
            catch (Exception ex)
            {
                _presenter.AddErrorToLog(string.Format(Resources.ComponentConvertionError, oldMacroFile));
            }

            return false;
        }

        private async Task<bool> LoadOldDeviceTemplateComponent(string oldComponent, CancellationToken token)
        {
            const string newDTPformat = ".dvtpe";

            token.ThrowIfCancellationRequested();

            // Device templates get the .dvtpe extension but follow the same convert, load and log
            // steps as macros.
            string destinationFile = _indexFileNameIfNeeded.Index(Path.ChangeExtension(oldComponent, newDTPformat));

            try
            {
                await _runProjectJsonConverter.Run(oldComponent, destinationFile);

                await _presenter.LoadDeviceTemplateComponent(destinationFile);

                _presenter.AddSuccess(string.Format(Resources.ComponentConverted, oldComponent));

                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                _presenter.AddErrorToLog(string.Format(Resources.UnAutorizedDirectory, Path.GetDirectoryName(destinationFile)));
            }
            catch (Exception ex)
            {
                _presenter.AddErrorToLog(string.Format(Resources.ComponentConvertionError, oldComponent));
            }

            return false;
        }
    }
}
