/*
 * Reads a macro's metadata as JSON into a LibraryMacroMetaDataStoreModel and converts it to a
 * MacroMetaData. Both paths share one option set, whose ImageConverter handles image values. One
 * path first extracts the "MetaData" entry of a zip archive into memory; the other reads JSON
 * straight from a stream.
 */
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.DomainLayer.Entities;
using ImageConverter = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros
{
    public sealed class MacroMetaDataReader
    {
        private readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            Converters = {new ImageConverter()},
        };

        public async Task<MacroMetaData> ReadFromZipStreamAsync(Stream stream)
        {
            using var metaDataStream = new MemoryStream();
            // Decompression runs as a thread-pool task and fills the in-memory buffer before
            // deserialization reads it.
            await Task.Run(() =>
            {
                Zipper.Decompress(stream, metaDataStream, "MetaData");
            });

            // If the JSON deserializes to null, InvalidOperationException is thrown instead of
            // returning nothing.
            var storeModel = await JsonSerializer.DeserializeAsync<LibraryMacroMetaDataStoreModel>(metaDataStream, _options) 
                                  ?? throw new InvalidOperationException();
            return storeModel.CreateMacroMetaData();
        }

        public async Task<MacroMetaData> ReadFromStreamAsync(Stream stream)
        {
            // Rewinding makes the whole JSON be read whatever the caller's position, so the stream
            // must be seekable.
            stream.Seek(0, SeekOrigin.Begin);
            var storeModel = await JsonSerializer.DeserializeAsync<LibraryMacroMetaDataStoreModel>(stream, _options) 
                                  ?? throw new InvalidOperationException();
            
            return storeModel.CreateMacroMetaData();
        }
    }
}
