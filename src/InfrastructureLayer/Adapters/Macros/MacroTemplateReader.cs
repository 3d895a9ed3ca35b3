/*
 * Loads macros from a zip archive. The "MetaData" entry gives the owning macro's UniqueId, and the
 * "Template" entry holds a serialized drawing document. The template is deserialized into a fresh
 * DrawingDocumentRepository, and the owner macro and its children are then loaded from that
 * repository by the UniqueId.
 */
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Macroes;
using Owen.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros
{
    public sealed class MacroTemplateReader : IMacroTemplateReader
    {
        private readonly IDeviceTargetRepository _deviceTargetRepo;
        private readonly MacroMetaDataReader _macroMetaDataReader;

        public MacroTemplateReader(IDeviceTargetRepository deviceTargetRepo)
        {
            _deviceTargetRepo = deviceTargetRepo ?? throw new ArgumentNullException(nameof(deviceTargetRepo));
            _macroMetaDataReader = new MacroMetaDataReader();
        }

        /// <summary>
        /// This method is not async, so a stream that is not a zip archive throws
        /// InvalidOperationException at the call itself, not in the returned task.
        /// </summary>
        public Task<IEnumerable<Macro>> ReadFromAsync(Stream stream)
        {
            if (!Zipper.IsZipped(stream))
            {
                // библиотека должна загружаться из архива со сжатыми файлами
                throw new InvalidOperationException();
            }

            return GetMacroesFromArchive(stream);
        }

        private async Task<IEnumerable<Macro>> GetMacroesFromArchive(Stream archiveStream)
        {
            // The metadata is read first because its UniqueId picks which macros are returned from
            // the template.
            var metaData = await _macroMetaDataReader.ReadFromZipStreamAsync(archiveStream);
            using var documentStream = new MemoryStream();

            Zipper.Decompress(archiveStream, documentStream, "Template");
            var repo = new DrawingDocumentRepository(_deviceTargetRepo, new ProjectSettingsModelRepository());
            using var reader = new StreamReader(documentStream);
            repo.Deserialize(await reader.ReadToEndAsync());

            return (await new LoadOwnerMacroWithChildrenService(repo).LoadByOwnerUniqueId(metaData.UniqueId)
                .ToListAsync());
        }
    }
}
