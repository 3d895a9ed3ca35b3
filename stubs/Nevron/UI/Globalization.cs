// Stand-in for the UI suite's localization of its own texts (Nevron.Globalization).
using System.Xml.Linq;

namespace Nevron.Globalization
{
    /// <summary>
    /// Translations of the suite's own texts, read from XML: a Dictionary element whose Entry elements carry an Original and a
    /// Translation attribute.
    /// </summary>
    public class NDictionary
    {
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();

        /// <summary>Adds the entries of a dictionary file.</summary>
        public void Load(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            foreach (var entry in root?.Elements("Entry") ?? Enumerable.Empty<XElement>())
            {
                var original = (string)entry.Attribute("Original");
                if (original != null)
                    _entries[original] = (string)entry.Attribute("Translation") ?? original;
            }
        }

        /// <summary>The translation of a text, or the text itself when the dictionary has none.</summary>
        internal string Translate(string text) => _entries.TryGetValue(text, out var translation) ? translation : text;
    }

    /// <summary>Holds the dictionary the suite translates its own texts with.</summary>
    public class NLocalizationManager
    {
        private NLocalizationManager()
        {
        }

        public static NLocalizationManager Instance { get; } = new NLocalizationManager();

        public NDictionary Dictionary { get; set; } = new NDictionary();

        internal string Translate(string text) => Dictionary?.Translate(text) ?? text;
    }
}
