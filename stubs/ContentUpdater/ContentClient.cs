// Stand-in for the add-on updater's client (ContentUpdater): the packages configured and those installed in a folder.
using ContentUpdater.Configurations;

namespace ContentUpdater
{
    public interface IClientConfiguration
    {
        IEnumerable<PackageConfiguration> Packages { get; }
    }

    /// <summary>
    /// An installed package.
    /// </summary>
    public sealed class Package
    {
        public Package(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public interface IContentClient
    {
        IClientConfiguration Configuration { get; }

        /// <summary>
        /// The packages installed in the client's folder.
        /// </summary>
        Task<IEnumerable<Package>> InstalledPackages();
    }

    public static class ContentClientFactory
    {
        /// <summary>
        /// A client for the folder, configured by the file at <paramref name="configurationPath"/>.
        /// </summary>
        public static Task<IContentClient> CreateClient(string configurationPath, DirectoryInfo directory)
        {
            return Task.Run(() => CreateClient(ClientConfiguration.Load(configurationPath), directory));
        }

        public static IContentClient CreateClient(ClientConfiguration configuration, DirectoryInfo directory)
        {
            return new ContentClient(configuration, directory);
        }
    }

    /// <summary>
    /// A package counts as installed when its folder holds the file <c>{Id}.package.info</c> beside the package's own folder.
    /// </summary>
    internal sealed class ContentClient : IContentClient
    {
        private const string InfoSuffix = ".package.info";
        private readonly DirectoryInfo _directory;

        public ContentClient(ClientConfiguration configuration, DirectoryInfo directory)
        {
            Configuration = configuration;
            _directory = directory;
        }

        public IClientConfiguration Configuration { get; }

        public Task<IEnumerable<Package>> InstalledPackages()
        {
            return Task.Run(() =>
            {
                _directory.Refresh();
                if (!_directory.Exists)
                    return Enumerable.Empty<Package>();
                return (IEnumerable<Package>)_directory.GetFiles("*" + InfoSuffix)
                    .Select(f => new Package(f.Name.Substring(0, f.Name.Length - InfoSuffix.Length)))
                    .ToList();
            });
        }
    }
}
