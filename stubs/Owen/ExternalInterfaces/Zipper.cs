// Stand-in for the maker's archive helper (Owen.ExternalInterfaces): named entries packed into and read from zip archives.
using System.IO;
using System.IO.Compression;

namespace Owen.ExternalInterfaces
{
    /// <summary>The entries of an archive to write: each a name and the stream of its content.</summary>
    public sealed class ZipEntryBuilder
    {
        private readonly List<ZipEntrySource> _entries = new List<ZipEntrySource>();

        /// <summary>Adds an entry; the stream is read from its start and, when <paramref name="closeStream"/> is set, closed once written.</summary>
        public ZipEntryBuilder AddEntry(string name, Stream content, bool closeStream = true)
        {
            _entries.Add(new ZipEntrySource(name, content, closeStream));
            return this;
        }

        public IReadOnlyList<ZipEntrySource> GetResult() => _entries.ToList();
    }

    /// <summary>One entry to write into an archive.</summary>
    public sealed class ZipEntrySource
    {
        public ZipEntrySource(string name, Stream content, bool closeStream)
        {
            Name = name;
            Content = content;
            CloseStream = closeStream;
        }

        public string Name { get; }

        public Stream Content { get; }

        public bool CloseStream { get; }
    }

    /// <summary>An archive entry could not be read: the archive is broken or has no such entry.</summary>
    public class DecompressException : Exception
    {
        public DecompressException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Packs named entries into zip archives and reads them back. An entry is found by its full name, or, for a name
    /// that starts with a dot, by that extension. Archive streams are read from their start and left open.
    /// </summary>
    public static class Zipper
    {
        private static readonly byte[] Signature = { 0x50, 0x4B };

        public static bool IsZipped(string fileName)
        {
            using var stream = File.OpenRead(fileName);
            return IsZipped(stream);
        }

        /// <summary>True when the stream starts as a zip archive; its position is kept.</summary>
        public static bool IsZipped(Stream stream)
        {
            var position = stream.Position;
            try
            {
                stream.Position = 0;
                var head = new byte[4];
                return stream.Read(head, 0, head.Length) == head.Length && head[0] == Signature[0] && head[1] == Signature[1]
                    && ((head[2] == 3 && head[3] == 4) || (head[2] == 5 && head[3] == 6));
            }
            finally
            {
                stream.Position = position;
            }
        }

        public static bool ContainsEntry(string fileName, string entryName)
        {
            using var stream = File.OpenRead(fileName);
            return ContainsEntry(stream, entryName);
        }

        public static bool ContainsEntry(Stream archive, string entryName)
        {
            using var zip = Open(archive);
            return Find(zip, entryName) != null;
        }

        /// <summary>Unpacks the entry into <paramref name="destination"/>, which is then set back to where the content starts.</summary>
        public static void Decompress(Stream archive, Stream destination, string entryName)
        {
            try
            {
                using var zip = Open(archive);
                var entry = Find(zip, entryName) ?? throw new DecompressException($"The archive has no entry '{entryName}'.");
                var start = destination.CanSeek ? destination.Position : 0;
                using (var content = entry.Open())
                {
                    content.CopyTo(destination);
                }
                destination.Flush();
                if (destination.CanSeek)
                {
                    destination.Position = start;
                }
            }
            catch (InvalidDataException exception)
            {
                throw new DecompressException(exception.Message, exception);
            }
        }

        public static void Compress(IEnumerable<ZipEntrySource> entries, string fileName)
        {
            using var stream = File.Create(fileName);
            Compress(entries, stream);
        }

        public static void Compress(IEnumerable<ZipEntrySource> entries, Stream archive)
        {
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
            {
                foreach (var source in entries)
                {
                    if (source.Content.CanSeek)
                    {
                        source.Content.Position = 0;
                    }
                    using (var target = zip.CreateEntry(source.Name).Open())
                    {
                        source.Content.CopyTo(target);
                    }
                    if (source.CloseStream)
                    {
                        source.Content.Dispose();
                    }
                }
            }
            archive.Flush();
        }

        private static ZipArchive Open(Stream archive)
        {
            archive.Position = 0;
            return new ZipArchive(archive, ZipArchiveMode.Read, true);
        }

        private static ZipArchiveEntry Find(ZipArchive zip, string entryName) =>
            zip.Entries.FirstOrDefault(item => string.Equals(item.FullName, entryName, StringComparison.OrdinalIgnoreCase))
            ?? (entryName.StartsWith(".", StringComparison.Ordinal)
                ? zip.Entries.FirstOrDefault(item => item.FullName.EndsWith(entryName, StringComparison.OrdinalIgnoreCase))
                : null);
    }
}
