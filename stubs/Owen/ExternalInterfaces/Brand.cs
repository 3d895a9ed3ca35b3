// Stand-in for the maker's brand settings (Owen.ExternalInterfaces): the program's title, folders and addresses.
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using Nevron.UI.WinForm.Controls;

namespace Owen.ExternalInterfaces
{
    /// <summary>
    /// What differs between the brands of the program: its title, the folders it keeps data in, the addresses of its
    /// online services and the device descriptions it ships with. Addresses come from the application settings
    /// (keys named as the members) and point at this machine when none is set.
    /// </summary>
    public sealed class Brand
    {
        private const string Name = "ProgramRelayFBD";
        private const string LocalAddress = "http://localhost/" + Name + "/";

        private Brand()
        {
        }

        public static Brand Current { get; } = new Brand();

        public string AppTitle => Name;

        /// <summary>Data shared by every user, one sub-folder for each installed version.</summary>
        public string CommonApplicationDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Name);

        /// <summary>Folder of the network-device descriptions the user loaded.</summary>
        public string LocalNetDevicesPath => Path.Combine(UserDataPath, "NetDevices");

        /// <summary>Folder of the library components the user loaded.</summary>
        public string LibraryComponentAdress => Path.Combine(UserDataPath, "Library");

        /// <summary>Folder of the project key files (*.olkey).</summary>
        public string ProjectKeysPath => Path.Combine(UserDataPath, "Keys");

        public string GetHelpFileName() => Name + ".chm";

        public string GetHelpHomePage() => "index.htm";

        public string GetAddressOfUpdates(bool isTestUpdate) =>
            Setting(isTestUpdate ? "TestUpdatesAddress" : "UpdatesAddress", LocalAddress + (isTestUpdate ? "updates/test/" : "updates/"));

        public string GetOnlineMacroesAddress() => Setting("OnlineMacroesAddress", LocalAddress + "macroes/");

        public string GetOnlineNetDevicesAddress() => Setting("OnlineNetDevicesAddress", LocalAddress + "netdevices/");

        public string GetVersionHistoryPath(string version) => Setting("VersionHistoryAddress", LocalAddress + "history/") + version;

        /// <summary>
        /// One command for each language the program ships texts in (its own and those of its satellite resource
        /// folders), when there are several; the command of <paramref name="currentCultureName"/> is checked and a
        /// click makes a language the one of the windows opened next.
        /// </summary>
        public IEnumerable<NCommand> CreateLanguageCommands(string currentCultureName)
        {
            var program = Assembly.GetEntryAssembly();
            if (program == null)
            {
                return Enumerable.Empty<NCommand>();
            }
            var folder = Path.GetDirectoryName(program.Location);
            var own = program.GetCustomAttribute<System.Resources.NeutralResourcesLanguageAttribute>()?.CultureName ?? CultureInfo.InstalledUICulture.Name;
            var cultures = new[] { own }
                .Concat(Directory.GetDirectories(folder)
                    .Where(item => File.Exists(Path.Combine(item, program.GetName().Name + ".resources.dll")))
                    .Select(Path.GetFileName))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(item => new CultureInfo(item))
                .ToList();
            return cultures.Count < 2 ? Enumerable.Empty<NCommand>() : cultures.Select(culture =>
            {
                var command = new NCommand(new NCommandProperties { Text = culture.NativeName, Tag = culture.Name });
                command.Checked = string.Equals(culture.Name, currentCultureName, StringComparison.OrdinalIgnoreCase);
                command.Click += (_, _) => CultureInfo.DefaultThreadCurrentUICulture = culture;
                return command;
            }).ToList();
        }

        /// <summary>The device descriptions and firmware that ship beside the program.</summary>
        public ISourceData GetTargetsSource() => new FolderSourceData(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Brand"));

        private static string UserDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Name);

        private static string Setting(string key, string defaultValue) => ConfigurationManager.AppSettings[key] ?? defaultValue;
    }

    /// <summary>Device descriptions and firmware images that ship with the program.</summary>
    public interface ISourceData
    {
        /// <summary>The descriptions of the main devices, one stream each.</summary>
        IEnumerable<Stream> GetTargets();

        /// <summary>The descriptions of the extension modules, one stream each.</summary>
        IEnumerable<Stream> GetModuleTargets();

        /// <summary>The firmware image for a loader version, or null when none ships.</summary>
        Stream GetFileFirmware(ushort loaderDeviceVersion);
    }

    /// <summary>
    /// Reads the shipped files from a folder: Targets/*.tag for devices, Modules/*.tag for modules and
    /// Firmware/&lt;loader version&gt;.bin for firmware.
    /// </summary>
    internal sealed class FolderSourceData : ISourceData
    {
        private readonly string _folder;

        public FolderSourceData(string folder)
        {
            _folder = folder;
        }

        public IEnumerable<Stream> GetTargets() => Open("Targets");

        public IEnumerable<Stream> GetModuleTargets() => Open("Modules");

        public Stream GetFileFirmware(ushort loaderDeviceVersion)
        {
            var path = Path.Combine(_folder, "Firmware", loaderDeviceVersion + ".bin");
            return File.Exists(path) ? File.OpenRead(path) : null;
        }

        private IEnumerable<Stream> Open(string subFolder)
        {
            var path = Path.Combine(_folder, subFolder);
            return Directory.Exists(path)
                ? Directory.GetFiles(path, "*.tag").OrderBy(item => item, StringComparer.OrdinalIgnoreCase).Select(item => (Stream)File.OpenRead(item))
                : Enumerable.Empty<Stream>();
        }
    }
}
