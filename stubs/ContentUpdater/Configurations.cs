// Stand-in for the add-on updater's client configuration (ContentUpdater.Configurations), read from Content.config.
using System.Xml.Linq;

namespace ContentUpdater.Configurations
{
    /// <summary>
    /// A package that the client is configured to keep installed.
    /// </summary>
    public sealed class PackageConfiguration
    {
        public PackageConfiguration(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// The configuration of a content client: the packages it keeps, read from an XML file such as
    /// <c>&lt;Content&gt;&lt;Package Id="..."/&gt;&lt;/Content&gt;</c>.
    /// </summary>
    public sealed class ClientConfiguration : IClientConfiguration
    {
        public ClientConfiguration(IReadOnlyList<PackageConfiguration> packages)
        {
            Packages = packages;
        }

        public IReadOnlyList<PackageConfiguration> Packages { get; }

        IEnumerable<PackageConfiguration> IClientConfiguration.Packages => Packages;

        public static ClientConfiguration Load(string path)
        {
            var root = XDocument.Load(path).Root ?? throw new InvalidDataException(path);
            return new ClientConfiguration(root.Elements("Package")
                .Select(p => new PackageConfiguration((string)p.Attribute("Id") ?? throw new InvalidDataException(path)))
                .ToList());
        }
    }
}
