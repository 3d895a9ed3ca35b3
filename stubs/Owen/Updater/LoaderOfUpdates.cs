// Stand-in for the maker's updater (Owen.Updater, Owen.ContainerStore, Owen.SystemToolkit.BoundaryObjects): files from the online libraries and small data carriers.
using System.ComponentModel;
using System.IO;
using System.Net.Http;

namespace Owen.Updater
{
    /// <summary>
    /// Reads files of an online library or update site; the address is a URL or a folder. The site's config.cfg lists the
    /// program's builds, one a line: <c>version;disabled</c> (disabled is 1 or 0).
    /// </summary>
    public class LoaderOfUpdates
    {
        private static readonly HttpClient Client = new();
        private readonly string _address;
        private readonly List<ExecutableParameters> _executables = new();

        public LoaderOfUpdates(string address)
            : this(address, null)
        {
        }

        public LoaderOfUpdates(string address, string localPath)
        {
            _address = address ?? throw new ArgumentNullException(nameof(address));
            LocalPath = localPath;
        }

        /// <summary>Folder the updates are kept in on this machine.</summary>
        public string LocalPath { get; }

        public Task<LoadedFileStream> OpenFileAsync(string fileName) => OpenFileAsync(_address, fileName);

        /// <summary>Opens a file of the site or folder at <paramref name="address"/>; the whole file is read into memory.</summary>
        public static async Task<LoadedFileStream> OpenFileAsync(string address, string fileName)
        {
            if (Uri.TryCreate(address, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                var bytes = await Client.GetByteArrayAsync(new Uri(new Uri(address.EndsWith("/") ? address : address + "/"), fileName)).ConfigureAwait(false);
                return new LoadedFileStream(bytes);
            }

            var path = Path.Combine(address, fileName);
            using var file = File.OpenRead(path);
            var memory = new LoadedFileStream();
            await file.CopyToAsync(memory).ConfigureAwait(false);
            memory.Position = 0;
            return memory;
        }

        /// <summary>Reads the list of builds from a config.cfg.</summary>
        public void AnalyzeConfigFile(Stream stream)
        {
            _executables.Clear();
            using var reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var parts = line.Split(';');
                if (parts[0].Trim().Length == 0) continue;
                _executables.Add(new ExecutableParameters(parts[0].Trim(), parts.Length > 1 && parts[1].Trim() == "1"));
            }
        }

        public IEnumerable<ExecutableParameters> GetExecutableParameters() => _executables;
    }

    /// <summary>A file read from a library or update site, held in memory; callers release it with <c>await using</c>.</summary>
    public sealed class LoadedFileStream : MemoryStream, IAsyncDisposable
    {
        public LoadedFileStream()
        {
        }

        public LoadedFileStream(byte[] buffer)
            : base(buffer)
        {
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return default;
        }
    }

    /// <summary>A build of the program the update site offers.</summary>
    public class ExecutableParameters
    {
        public ExecutableParameters(string version, bool checkDisabled)
        {
            Version = version;
            CheckDisabled = checkDisabled;
        }

        public string Version { get; }

        public bool CheckDisabled { get; }
    }
}

namespace Owen.ContainerStore
{
    /// <summary>The AUTOPARAM data of a container as a device's settings keep it.</summary>
    public class AutoParamData
    {
        public int StartModbusRegister { get; set; }

        public int ExpOffset { get; set; }
    }

    /// <summary>A changed value of a container parameter as a device's settings keep it.</summary>
    public class DescriptionNodeValueData
    {
        public int ParameterId { get; set; }

        public string PropertyName { get; set; }

        public string Value { get; set; }
    }
}

namespace Owen.SystemToolkit.BoundaryObjects
{
    /// <summary>A display name given by the name of a text of the program's resources, read in the current language.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public sealed class MultilingualDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceName;

        public MultilingualDisplayNameAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }

        /// <summary>The text of that name in the entry assembly's resources, or the name itself when there is none.</summary>
        public override string DisplayName
        {
            get
            {
                var assembly = System.Reflection.Assembly.GetEntryAssembly();
                var type = assembly?.GetType(assembly.GetName().Name + ".Properties.Resources");
                return type?.GetProperty(_resourceName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    ?.GetValue(null) as string ?? _resourceName;
            }
        }
    }
}
