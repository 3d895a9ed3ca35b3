/*
 * Packs a project into one zip archive and reads single parts of it back. StoreToFile writes the
 * drawing documents, the visualization data and the ST functions each to a temporary file in the
 * target folder. It wraps each file in an EntryFile that keeps it open for reading, adds the open
 * streams to a ZipEntryBuilder under the names Project, StFunctions and Visualization, compresses
 * them into a temporary archive and copies that over the target. Each Load method checks that the
 * file is an archive, unpacks one named entry into a temporary file beside it, reads that file and
 * deletes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization
{
    /// <summary>
    /// Менеджер сохранения/загрузки документов проекта в формате JSON.
    /// </summary>
    public sealed class JsonPersistencyManager
    {
        private readonly DrawingDocumentRepository _drawingDocumentRepo;
        /// <summary>
        /// Not checked for null in the constructor: when it is null StoreToFile gets no
        /// visualization data and the archive gets no Visualization entry.
        /// </summary>
        private readonly IModuleVisualization _moduleVisualization;
        private readonly FunctionRepository _stFunctionRepository;

        public JsonPersistencyManager(DrawingDocumentRepository drawingDocumentRepo,
            IModuleVisualization moduleVisualization,
            FunctionRepository stFunctionRepository)
        {
            _drawingDocumentRepo = drawingDocumentRepo ??
                                   throw new ArgumentNullException(nameof(drawingDocumentRepo));
            _moduleVisualization = moduleVisualization;
            _stFunctionRepository = stFunctionRepository ??
                                    throw new ArgumentNullException(nameof(stFunctionRepository));
        }

        [SuppressMessage("Style", "IDE0017:Упростите инициализацию объекта", Justification = "<Ожидание>")]
        public async Task<string> LoadDrawingDocumentRepository(string fileName)
        {
            // Only archives are accepted; any other file raises InvalidOperationException before
            // anything is opened or created.
            if (!Zipper.IsZipped(fileName))
            {
                throw new InvalidOperationException();
            }

            using FileStream file = File.OpenRead(fileName);
            // The temporary file sits beside the project file, so the folder must be writable even
            // for a load, and File.Create overwrites any leftover file of that name.
            string tempFileName = Path.Combine(Path.GetDirectoryName(fileName), ("~Project.tmp"));
            FileStream f = File.Create(tempFileName);
            try
            {
                // Unlike the other two loaders, a DecompressException here is not caught, so a
                // missing or broken Project entry fails the whole load.
                Zipper.Decompress(file, f, "Project");
                using var reader = new StreamReader(f);
                return await reader.ReadToEndAsync();
            }
            finally
            {
                // The handle is closed before the delete because an open handle would block
                // deleting the file; this runs on success and on failure alike.
                f.Dispose();
                File.Delete(tempFileName);
            }
        }

        [SuppressMessage("Style", "IDE0017:Упростите инициализацию объекта", Justification = "<Ожидание>")]
        public async Task<byte[]> LoadVisualizationRepository(string fileName)
        {
            if (!Zipper.IsZipped(fileName))
            {
                throw new InvalidOperationException();
            }

            using FileStream file = File.OpenRead(fileName);
            string tempFileName = Path.Combine(Path.GetDirectoryName(fileName), ("~Visualization.tmp"));
            FileStream f = File.Create(tempFileName);
            try
            {
                // A DecompressException gives null instead of an exception, so callers must cope
                // with a project that has no visualization data.
                Zipper.Decompress(file, f, "Visualization");
                using var memory = new MemoryStream();
                // The bytes are copied into memory so they survive deleting the temporary file in
                // the finally block.
                await f.CopyToAsync(memory);
                return memory.ToArray();
            }
            catch (DecompressException)
            {
                return null;
            }
            finally
            {
                f.Dispose();
                File.Delete(tempFileName);
            }
        }

        [SuppressMessage("Style", "IDE0017:Упростите инициализацию объекта", Justification = "<Ожидание>")]
        public async Task<string> LoadStFunctions(string fileName)
        {
            if (!Zipper.IsZipped(fileName))
            {
                throw new InvalidOperationException();
            }

            using FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096,
                FileOptions.Asynchronous);
            string tempFileName = Path.Combine(Path.GetDirectoryName(fileName), ("~StFunctions.tmp"));
            FileStream f = File.Create(tempFileName);
            try
            {
                // As in the visualization loader, a DecompressException returns null rather than
                // failing the load.
                Zipper.Decompress(file, f, "StFunctions");
                using var reader = new StreamReader(f);
                return await reader.ReadToEndAsync();
            }
            catch (DecompressException)
            {
                return null;
            }
            finally
            {
                f.Dispose();
                File.Delete(tempFileName);
            }
        }


        public async Task StoreToFile(string fileName)
        {
            // GetDirectoryName returns null for a root path, and the temporary files need a
            // folder, so that case fails before anything is written.
            string path = Path.GetDirectoryName(fileName) ?? throw new InvalidOperationException();

            string tempProjectFileName = Path.Combine(path, "~Project.tmp");

            using EntryFile projectEntry = await CreateProjectEntry(tempProjectFileName).WithAggregatedExceptions();
            using EntryFile visualizationEntry =
                await CreateVisualizationEntry(_moduleVisualization?.SerializeToJson(), path).WithAggregatedExceptions();
            using EntryFile stFunctionsEntry =
                await CreateStFunctionsEntry(_stFunctionRepository.Serialize(), path).WithAggregatedExceptions();

            // The builder only keeps the entries' open streams, so all three EntryFile objects
            // must stay undisposed until Compress has finished; an empty entry adds nothing.
            var entriesBuilder = new ZipEntryBuilder();
            projectEntry.AddEntryToBuilder(entriesBuilder, "Project");
            stFunctionsEntry.AddEntryToBuilder(entriesBuilder, "StFunctions");
            visualizationEntry.AddEntryToBuilder(entriesBuilder, "Visualization");

            // For example C:\Work\Plant.prj gives C:\Work\~Plant_arch.tmp; because the archive is
            // built apart from the target, a failed compression throws before the copy and leaves
            // the old project file as it was.
            string tempArchiveFileName = Path.Combine(path, "~" +
                                                            Path.GetFileNameWithoutExtension(fileName)
                                                            + "_arch.tmp");
            // The synchronous Zipper call runs on a thread-pool thread so the awaiting caller is
            // not held up.
            await Task.Run(() => Zipper.Compress(entriesBuilder.GetResult(), tempArchiveFileName))
                .WithAggregatedExceptions();
            // With overwrite set to true, an existing project file of the same name is replaced; the
            // temporary archive is deleted below.
            File.Copy(tempArchiveFileName, fileName, true);
            // The copy leaves the temporary archive behind: it is deleted here, with the temporary
            // project file.
            DeleteIfFileExists(tempArchiveFileName);
            // Disposing closes the read stream and deletes the project temporary file; the using
            // declaration disposes it again at the end, which then finds nothing to do, while the
            // visualization and ST function temporary files are deleted only when their using
            // declarations end.
            projectEntry.Dispose();
            DeleteIfFileExists(tempProjectFileName);
        }

        /// <summary>
        /// Null data, as when no visualization module is set, yields an empty entry that the
        /// archive skips.
        /// </summary>
        private static async Task<EntryFile> CreateVisualizationEntry(IEnumerable<byte> visualizationData, string path)
        {
            if (visualizationData == null)
            {
                return EntryFile.AsEmpty();
            }
            string tempVisualizationFileName = Path.Combine(path, "~Visualization.tmp");
            // ToArray copies the sequence into one buffer for BinaryWriter.
            await CreateTemporaryFile(tempVisualizationFileName, visualizationData.ToArray()).WithAggregatedExceptions();
            return EntryFile.FromFileName(tempVisualizationFileName);
        }

        private static async Task<EntryFile> CreateStFunctionsEntry(string stFunctionsEntry, string path)
        {
            // Null from the function repository's Serialize also yields an empty entry, so the
            // archive then has no StFunctions entry.
            if (stFunctionsEntry ==  null)
            {
                return EntryFile.AsEmpty();
            }
            string tempStFunctionsFileName = Path.Combine(path, "~StFunctions.tmp");
            await CreateTemporaryFile(tempStFunctionsFileName, stFunctionsEntry).WithAggregatedExceptions();
            return EntryFile.FromFileName(tempStFunctionsFileName);
        }

        private async Task<EntryFile> CreateProjectEntry(string fileName)
        {
            // FileShare.Write keeps readers out, so the stream has to be closed at the end of this
            // block before FromFileName reopens the file for reading.
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write, 4096,
                FileOptions.Asynchronous))
            {
                await _drawingDocumentRepo.SerializeToStream(stream);
                await stream.FlushAsync();
            }

            return EntryFile.FromFileName(fileName);
        }

        /// <summary>
        /// StreamWriter writes UTF-8 without a byte-order mark by default, and disposing the writer
        /// also closes tmpFile.
        /// </summary>
        private static async Task CreateTemporaryFile(string tempFileName, string data)
        {
            using FileStream tmpFile = new FileStream(tempFileName, FileMode.Create, FileAccess.Write, FileShare.Write, 4096,
                FileOptions.Asynchronous);
            using (var writer = new StreamWriter(tmpFile))
            {
                await writer.WriteAsync(data);
                await writer.FlushAsync();
            }
        }
        

        /// <summary>
        /// BinaryWriter.Write(byte[]) writes the array as raw bytes with no length prefix; the work
        /// runs on a thread-pool thread.
        /// </summary>
        private static Task CreateTemporaryFile(string tempFileName, byte[] data)
        {
            return Task.Run(async () =>
            {
                using FileStream tmpFile = new FileStream(tempFileName, FileMode.Create, FileAccess.Write, FileShare.Write);
                using (var writer = new BinaryWriter(tmpFile))
                {
                    writer.Write(data);
                    writer.Flush();
                }
            });
        }


        internal static void DeleteIfFileExists(string file)
        {
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Owns one temporary file and a read stream on it, kept open from creation until Dispose
        /// so the zip builder can read it; Dispose closes the stream and deletes the file, and an
        /// empty instance has neither and adds nothing to the archive.
        /// </summary>
        private sealed class EntryFile : IDisposable
        {
            private readonly string _fileName;
            private readonly Stream _stream;

            private EntryFile(string fileName, Stream stream)
            {
                _fileName = fileName;
                _stream = stream;
            }

            internal static EntryFile AsEmpty()
            {
                return new EntryFile(null, null);
            }
            
            internal static EntryFile FromFileName(string fileName)
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException(nameof(fileName));
                }
                // The file stays open for reading until Dispose, which also deletes it.
                return new EntryFile(fileName, File.OpenRead(fileName));
            }
            
            internal void AddEntryToBuilder(ZipEntryBuilder builder, string entryName)
            {
                if (_stream == null)
                {
                    return;
                }
                builder.AddEntry(entryName, _stream, false);
            }

            /// <summary>
            /// Can run more than once, as StoreToFile does for the project entry: the
            /// null-conditional call and the File.Exists check make a later call do nothing
            /// further.
            /// </summary>
            public void Dispose()
            {
                _stream?.Dispose();
                if (_fileName != null && File.Exists(_fileName))
                {
                    File.Delete(_fileName);
                }
            }
        }
    }
}
