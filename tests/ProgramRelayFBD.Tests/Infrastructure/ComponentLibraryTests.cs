using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The component library lists the device templates by the metadata their files carry, and
    /// marks the library files it converted from the old format as old.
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
        public async Task ADeviceTemplate_IsReadWithItsDescriptionAndVariables()
        {
            var id = Guid.NewGuid();
            var snapshot = new DeviceMetaDataSnapshot(
                new ComponentMetaDataSnapshot(id, Guid.NewGuid(), "TRM", "Thermostat", "Author", "Sensors", new[] { "Sensors" }, null,
                    new DateTime(2020, 1, 2), new DateTime(2021, 3, 4)),
                new[] { new DeviceMetaDataVariable("Temperature", VariableType.Real, 4, "Measured") });
            var json = new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(DeviceMetaDataStoreModel.From(snapshot)));
            var template = new MemoryStream();
            Zipper.Compress(new ZipEntryBuilder().AddEntry("MetaData", json).GetResult(), template);
            template.Position = 0;

            var metaData = await new DeviceMetaDataReader().ReadFromZipStreamAsync(template);

            Assert.Equal(id, metaData.UniqueId);
            Assert.Equal("TRM", metaData.Name);
            Assert.Equal(ComponentTypesEnum.Device, metaData.Type);
            Assert.Equal(new DateTime(2021, 3, 4), metaData.ModificationDateTime);
            var variable = Assert.Single(metaData.Variables);
            Assert.Equal(("Temperature", VariableType.Real, 4u), (variable.Name, variable.DataType, variable.Register));
        }

        [Fact]
        public async Task ATemplateFileWithoutMetaData_IsRefused()
        {
            var template = new MemoryStream();
            Zipper.Compress(new ZipEntryBuilder().AddEntry("Device", new MemoryStream(new byte[] { 1 })).GetResult(), template);
            template.Position = 0;

            await Assert.ThrowsAsync<DecompressException>(() => new DeviceMetaDataReader().ReadFromZipStreamAsync(template));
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
    }
}
