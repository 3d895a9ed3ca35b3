/*
 * Drives the component library presenter against the real library folder and the online proxy
 * against a folder that does not exist. The first test writes an old-format .tpl file under a
 * fresh name and runs two scans. On the first scan, the found-event handler converts the file
 * through a processor that reports every file as converted. The second scan must then find
 * nothing. Each scan is awaited through the presenter's Loaded event with a ten-second cap,
 * because the scan reports completion only by that event. The second test expects the proxy's
 * error callback to receive an IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.PresentationLayer.Presenters;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The component library converts the old-format files it finds in the library and marks them old, so that the next
    /// scan passes them by; a catalog or file the component manager cannot fetch is reported to it.
    /// </summary>
    public class ComponentLibraryTests
    {
        /// <summary>Reports every old file of the command as converted.</summary>
        private sealed class ConvertEverything : ICommandAsyncEnumeratorProcessor<ReformatBinaryFormatComponentsCommand, ReformatBinaryFormatComponentsResult>
        {
            /// <summary>
            /// Yields macro files first, then device files, each reported as converted with no
            /// conversion done.
            /// </summary>
            public async IAsyncEnumerable<ReformatBinaryFormatComponentsResult> Handle(ReformatBinaryFormatComponentsCommand command,
                [EnumeratorCancellation] CancellationToken token = default)
            {
                foreach (var file in command.MacroComponentFiles.Concat(command.DeviceComponentFiles))
                {
                    // Makes each result arrive asynchronously, so the consumer meets a real
                    // asynchronous stream and not one that completes at once.
                    await Task.Yield();
                    yield return new ReformatBinaryFormatComponentsResult(file);
                }
            }
        }

        /// <summary>The header of the library's grid, which the test does not click.</summary>
        private sealed class Header : ISelectionHeaderView
        {
            /// <summary>
            /// Empty accessors drop every subscriber, so this event never fires.
            /// </summary>
            public event EventHandler? SelectionHeaderChanged { add { } remove { } }

            public bool? CheckState { get; set; }
        }

        [Fact]
        public async Task OldComponentsOfTheLibrary_AreConvertedAndMarkedOld_SoTheNextScanPassesThemBy()
        {
            Directory.CreateDirectory(Brand.Current.LibraryComponentAdress);
            // A Guid in the name keeps this run's file apart from anything else in the shared
            // library folder.
            var name = "Pump-" + Guid.NewGuid().ToString("N");
            var macro = Path.Combine(Brand.Current.LibraryComponentAdress, name + ".tpl");
            File.WriteAllText(macro, "old");
            var presenter = new ComponentLibraryPresenter(null!, new Header(), new HidingOuputLogPresenter("Results", "Errors", "Done"), null!, new ReadFromFileService(), new IndexFileNameIfNeededService());
            var found = 0;
            var loaded = new TaskCompletionSource<bool>();
            // The handler is an async lambda on an event, so the conversion it starts is not
            // awaited by the code that raises the event.
            presenter.OldComponentFoundEvent += async (_, _) =>
            {
                found++;
                // As the library page does when the user agrees to convert them.
                await presenter.ReformatOldComponents(new RenameComponentFileAsOldProcessor(new IndexFileNameIfNeededService(), new ConvertEverything()), CancellationToken.None);
            };
            // TrySetResult does not throw if Loaded is raised more than once for the same source.
            presenter.Loaded += (_, _) => loaded.TrySetResult(true);

            presenter.LoadLibraryComponentsInfo();
            // WhenAny returns whichever task ends first, so Assert.Same fails when the ten-second
            // delay wins.
            Assert.Same(loaded.Task, await Task.WhenAny(loaded.Task, Task.Delay(10000)));
            // A completed TaskCompletionSource cannot be set again, so the second scan needs a
            // fresh one to be awaited on its own.
            loaded = new TaskCompletionSource<bool>();
            presenter.LoadLibraryComponentsInfo();
            Assert.Same(loaded.Task, await Task.WhenAny(loaded.Task, Task.Delay(10000)));

            // One found event means the second scan passed by the renamed file; a second event
            // would show the mark was not seen.
            Assert.Equal(1, found);
            Assert.False(File.Exists(macro));
            // The old mark goes before the extension, so "Pump-abc.tpl" becomes "Pump-abc
            // (old).tpl".
            Assert.True(File.Exists(Path.Combine(Brand.Current.LibraryComponentAdress, name + " (old).tpl")));
        }

        [Fact]
        public async Task FileThatCannotBeFetched_ReachesTheErrorCallback()
        {
            using var proxy = new ComponentManagerOnlineProxy();
            var outcome = new TaskCompletionSource<Exception?>();

            // The folder name carries a new Guid under the temp path, so no such folder exists;
            // the success callback sets null, which the assertion below rejects.
            await proxy.GetLocalFileName(Path.Combine(Path.GetTempPath(), "no-site-" + Guid.NewGuid()), "config.cfg",
                _ => outcome.TrySetResult(null), error => outcome.TrySetResult(error), new SynchronizationContext());

            Assert.IsAssignableFrom<IOException>(await outcome.Task);
        }
    }
}
