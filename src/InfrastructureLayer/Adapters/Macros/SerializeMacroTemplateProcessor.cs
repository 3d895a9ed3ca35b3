/*
 * Exports a macro as a zip archive with two entries. "Template" holds the serialized drawing
 * document, and "MetaData" holds the macro's metadata with the command's screenshot. These are the
 * entry names MacroTemplateReader and MacroMetaDataReader read back. As one link in a processor
 * chain, it lets the optional next processor handle the command first, then writes the finished
 * archive into command.Stream.
 */
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using Owen.ExternalInterfaces;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Entities;
using ImageConverter = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros
{
    public sealed class SerializeMacroTemplateProcessor : IExportMacroProcessor<ExportMacroToStreamCommand>
    {
        private readonly JsonSerializerOptions _options;
        private readonly IExportMacroProcessor<ExportMacroToStreamCommand> _next;
        private readonly DrawingDocumentRepository _drawingDocumentRepo;

        public SerializeMacroTemplateProcessor(DrawingDocumentRepository drawingDocumentRepo, IExportMacroProcessor<ExportMacroToStreamCommand> next = null)
        {
            _next = next;
            _drawingDocumentRepo = drawingDocumentRepo;
            _options = new JsonSerializerOptions
            {
                Converters = {new ImageConverter()},
            };
        }

        public async Task Handle(ExportMacroToStreamCommand command)
        {
            // The next processor finishes before this one serializes the repository and builds the
            // archive.
            if (_next != null)
            {
                await _next.Handle(command);
            }
            
            var templateText = _drawingDocumentRepo.Serialize();
            var templateStream = new MemoryStream();
            // AutoFlush puts the text into templateStream as soon as WriteAsync completes, so no
            // explicit Flush is needed before the entry is added.
            using var writer = new StreamWriter(templateStream)
            {
                AutoFlush = true,
            };
            await writer.WriteAsync(templateText);

            var metaData = MacroMetaData.CreateWithScreenshot(command.Screenshot, command.Macro.MetaData);
            using var metaDataStream = new MemoryStream();
            await JsonSerializer.SerializeAsync(metaDataStream, 
                LibraryMacroMetaDataStoreModel.From(metaData), _options);

            var zipEntries =  new ZipEntryBuilder()
                .AddEntry("Template", templateStream)
                .AddEntry("MetaData", metaDataStream)
                .GetResult();

            using var archiveStream = new MemoryStream();
            Zipper.Compress(zipEntries, archiveStream);
            // Compressing leaves the position at the end of the archive, so rewinding lets
            // CopyToAsync send it from the first byte.
            archiveStream.Seek(0, SeekOrigin.Begin);
            await archiveStream.CopyToAsync(command.Stream);
        }
    }
}
