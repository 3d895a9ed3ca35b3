/*
 * Streams the system files of one device out of the zip packets in the device bin packets folder,
 * and caches them per device. LoadStoreModels serves a cached list when one exists. Otherwise it
 * relays files from LoadSystemFiles as they are read, and caches the list once enumeration ends.
 * LoadSystemFiles opens every packet and skips those whose ".tag" description names another
 * device. For a matching packet it reads the JSON descriptor, then decompresses each listed entry.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    // Файл "file_descriptor.json" содержит список внутренних файлов с их путями в Zip-архиве
    internal class DeviceSystemFileRepository : IDeviceSystemFileRepository
    {
        internal const string FileDescriptorName = "file_descriptor.json";

        /// <summary>
        /// Parses IdxModBus strings; the UInt16 converter accepts a "0x" hex prefix, matching what
        /// DeviceSystemFileStoreModel.From writes.
        /// </summary>
        private readonly TypeConverter _uint16Converter;
        private readonly IReadDevicePacketFileService _readDevicePacketFile;
        /// <summary>
        /// Keyed by the lower-cased device value; holds only complete, non-empty results.
        /// </summary>
        private readonly Dictionary<string, List<DeviceSystemFile>> _systemFiles;

        public DeviceSystemFileRepository(IReadDevicePacketFileService readDevicePacketFile)
        {
            _readDevicePacketFile = readDevicePacketFile ?? throw new ArgumentNullException(nameof(readDevicePacketFile));

            _uint16Converter = TypeDescriptor.GetConverter(typeof(UInt16));
            _systemFiles = [];
        }

        public IAsyncEnumerable<DeviceSystemFile> LoadByDevValue(string devValue, CancellationToken token = default)
            => LoadStoreModels(devValue, token);

        /// <summary>
        /// Enumerates and decompresses every file just to count them, which also fills the cache.
        /// </summary>
        public async Task<int> CountByDevValue(string devValue)
            => (await LoadStoreModels(devValue).ToListAsync()).Count;

        private async IAsyncEnumerable<DeviceSystemFile> LoadStoreModels(
            string devValue,
            [EnumeratorCancellation] CancellationToken token = default)
        {
            // Lower-casing lets "ABC" and "abc" share one cache entry, in line with the
            // case-insensitive Dev comparison.
            var deviceKey = devValue.ToLowerInvariant();

            if (_systemFiles.TryGetValue(deviceKey, out var systemFiles))
            {
                foreach (var systemFile in systemFiles)
                {
                    yield return systemFile;
                }
                yield break;
            }

            var readSystemFiles = new List<DeviceSystemFile>();

            // Each file is yielded as soon as it is read, so callers see results before all
            // packets are scanned.
            await foreach (var readSystemFile in LoadSystemFiles(devValue, token))
            {
                readSystemFiles.Add(readSystemFile);
                yield return readSystemFile;
            }

            // Reached only when the caller enumerates to the end; a break or cancellation stores
            // nothing. An empty result is not cached, so the next call scans again.
            if (readSystemFiles.Count > 0)
            {
                _systemFiles[deviceKey] = readSystemFiles;
            }
        }

        private async IAsyncEnumerable<DeviceSystemFile> LoadSystemFiles(
            string devValue,
            [EnumeratorCancellation] CancellationToken token = default)
        {
            foreach (var binStream in _readDevicePacketFile.ReadFromDirectory(OwenLogicFolderPath.DeviceBinPacketsPath))
            {
                token.ThrowIfCancellationRequested();

                // Disposing here also runs when the consumer stops early, because async iterator
                // disposal executes the using block's cleanup.
                using (binStream)
                {
                    // A packet without a readable description aborts the whole load instead of
                    // being skipped.
                    var deviceDescription = await LoadDeviceDescription(binStream)
                        ?? throw new InvalidOperationException();

                    // Дополнительная проверка пакета прибора, т.к. его имя не соответствует формату "OO"XXX.bin"
                    if (!deviceDescription.Dev.Equals(devValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    // Several matching packets all contribute files; a packet without a descriptor
                    // contributes none.
                    var storeModels = await LoadFileDescriptor(binStream);

                    // Чтение внутренних файлов
                    foreach (var storeModel in storeModels)
                    {
                        token.ThrowIfCancellationRequested();
                        yield return LoadSystemFile(storeModel, binStream);
                    }
                }
            }
        }

        private DeviceSystemFile LoadSystemFile(DeviceSystemFileStoreModel storeModel, Stream zipStream)
        {
            // A descriptor entry pointing at a missing zip entry fails the enumeration.
            if (!Zipper.ContainsEntry(zipStream, storeModel.FilePath))
            {
                throw new DeviceSystemFileNotFoundException(Properties.Resources.DeviceSystemFileNotFound);
            }

            using var memoryStream = new MemoryStream();
            Zipper.Decompress(zipStream, memoryStream, storeModel.FilePath);

            // For example, "0x102" converts to 258; the result is unboxed to ushort.
            var idxModBus = (ushort)(_uint16Converter.ConvertFrom(storeModel.IdxModBus)
                ?? throw new InvalidOperationException());

            // ToArray copies the bytes, so disposing memoryStream afterwards does not affect the
            // returned file.
            return new DeviceSystemFile(storeModel.FileName, storeModel.FilePath, idxModBus, memoryStream.ToArray());
        }

        private static async Task<DeviceDescription> LoadDeviceDescription(Stream zipStream)
        {
            using var memory = new MemoryStream();
            Zipper.Decompress(zipStream, memory, ".tag");

            // Rewinds so LoadDescription reads from the first decompressed byte.
            memory.Seek(0, SeekOrigin.Begin);
            // Runs the synchronous parse on the thread pool.
            return await Task.Run(() => DeviceDescription.LoadDescription(memory));
        }

        private static async Task<IReadOnlyCollection<DeviceSystemFileStoreModel>> LoadFileDescriptor(Stream zipStream)
        {
            using var memory = new MemoryStream();

            if (!Zipper.ContainsEntry(zipStream, FileDescriptorName))
            {
                return [];
            }

            Zipper.Decompress(zipStream, memory, FileDescriptorName);

            // An empty descriptor entry is treated like a missing one rather than as invalid JSON.
            if (memory.Length == 0)
            {
                return [];
            }

            memory.Seek(0, SeekOrigin.Begin);
            return await JsonSerializer.DeserializeAsync<DeviceSystemFileStoreModel[]>(memory);
        }
    }
}
