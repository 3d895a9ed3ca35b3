using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using ImageConverter = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    /// <summary>
    /// Reads device template metadata stored as JSON, either as the "MetaData" entry of a template
    /// file or as a plain stream.
    /// </summary>
    public sealed class DeviceMetaDataReader
    {
        private readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            Converters = {new ImageConverter()},
        };

        public async Task<DeviceMetaData> ReadFromZipStreamAsync(Stream stream)
        {
            using var metaDataStream = new MemoryStream();
            await Task.Run(() =>
            {
                Zipper.Decompress(stream, metaDataStream, "MetaData");
            });

            metaDataStream.Seek(0, SeekOrigin.Begin);
            return await ReadStoreModelAsync(metaDataStream);
        }

        public async Task<DeviceMetaData> ReadFromStreamAsync(Stream stream)
        {
            // Rewinds first, so the stream must be seekable and is always read from its start.
            stream.Seek(0, SeekOrigin.Begin);
            return await ReadStoreModelAsync(stream);
        }

        private async Task<DeviceMetaData> ReadStoreModelAsync(Stream stream)
        {
            var storeModel = await JsonSerializer.DeserializeAsync<DeviceMetaDataStoreModel>(stream, _options)
                             ?? throw new InvalidOperationException();
            return new DeviceMetaData(storeModel.CreateSnapshot());
        }
    }
}
