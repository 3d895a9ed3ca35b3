// Stand-in for the diagram library's persistent sections and persistency manager (Nevron.Diagram.Extensions, Nevron.Serialization).
using System.Runtime.Serialization.Formatters.Binary;
using Nevron.Diagram.Extensions;

namespace Nevron.Diagram.Extensions
{
    /// <summary>A named object saved in a file.</summary>
    [Serializable]
    public class NPersistentSection
    {
        public NPersistentSection(string name, object obj)
        {
            Name = name;
            Object = obj;
        }

        public string Name { get; set; }

        public object Object { get; set; }
    }

    /// <summary>The sections of a file.</summary>
    [Serializable]
    public class NPersistentSectionCollection : List<NPersistentSection>
    {
    }

    /// <summary>A file's content: its sections.</summary>
    [Serializable]
    public class NPersistentDocument
    {
        public NPersistentSectionCollection Sections { get; set; } = new NPersistentSectionCollection();
    }
}

namespace Nevron.Serialization
{
    public enum PersistencyFormat { Binary, CustomBinary }

    /// <summary>Loads and saves a persistent document; the binary format is .NET binary serialization.</summary>
    public class PersistencyManager
    {
        public NPersistentDocument PersistentDocument { get; set; }

        public void LoadFromStream(Stream stream, PersistencyFormat format)
        {
            var loaded = new BinaryFormatter().Deserialize(stream);
            PersistentDocument = loaded as NPersistentDocument ?? throw new InvalidDataException("The stream holds no persistent document.");
        }

        /// <summary>Loads a file; errors are thrown, not reported.</summary>
        public void LoadFromFileWithException(string fileName, PersistencyFormat format, object password, object progress)
        {
            using var stream = File.OpenRead(fileName);
            LoadFromStream(stream, format);
        }

        public void SaveToStream(Stream stream, PersistencyFormat format) => new BinaryFormatter().Serialize(stream, PersistentDocument);
    }
}
