using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The component library marks the library files it converted from the old format as old; the component manager's
    /// grids show each kind of component with its image, and a catalog or file it cannot fetch is reported to it.
    /// </summary>
    public class ComponentLibraryTests
    {
        /// <summary>Reports every old file of the command as converted.</summary>
        private sealed class ConvertEverything : ICommandAsyncEnumeratorProcessor<ReformatBinaryFormatComponentsCommand, ReformatBinaryFormatComponentsResult>
        {
            public async IAsyncEnumerable<ReformatBinaryFormatComponentsResult> Handle(ReformatBinaryFormatComponentsCommand command,
                [EnumeratorCancellation] CancellationToken token = default)
            {
                foreach (var file in command.MacroComponentFiles.Concat(command.DeviceComponentFiles))
                {
                    await Task.Yield();
                    yield return new ReformatBinaryFormatComponentsResult(file);
                }
            }
        }

        [Fact]
        public async Task ConvertedOldComponents_AreMarkedOld_SoTheNextScanPassesThemBy()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "resources2-" + Guid.NewGuid())).FullName;
            try
            {
                var macro = Path.Combine(folder, "Pump.tpl");
                File.WriteAllText(macro, "old");

                await new RenameComponentFileAsOldProcessor(new IndexFileNameIfNeededService(), new ConvertEverything())
                    .Handle(new ReformatBinaryFormatComponentsCommand(new List<string> { macro }, new List<string>()));

                Assert.False(File.Exists(macro));
                Assert.True(File.Exists(Path.Combine(folder, "Pump (old).tpl")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ComponentTypeColumn_ShowsEveryKindOfComponent_UnderEachOfItsNames()
        {
            var column = new DataGridViewComponentTypeColumn();

            Assert.Same(typeof(ComponentTypesEnum), column.CellTemplate.ValueType);
            Assert.Same(DataGridViewComponentTypeCell.ImageDictionary[ComponentTypesEnum.Macro], DataGridViewComponentTypeCell.ImageDictionary[ComponentTypesEnum.MacroDevice]);
            Assert.Null(DataGridViewComponentTypeCell.ImageDictionary[ComponentTypesEnum.NetDevice]);
        }

        [Fact]
        public async Task FileThatCannotBeFetched_ReachesTheErrorCallback()
        {
            using var proxy = new ComponentManagerOnlineProxy();
            var outcome = new TaskCompletionSource<Exception?>();

            await proxy.GetLocalFileName(Path.Combine(Path.GetTempPath(), "no-site-" + Guid.NewGuid()), "config.cfg",
                _ => outcome.TrySetResult(null), error => outcome.TrySetResult(error), new SynchronizationContext());

            Assert.IsAssignableFrom<IOException>(await outcome.Task);
        }
    }
}
