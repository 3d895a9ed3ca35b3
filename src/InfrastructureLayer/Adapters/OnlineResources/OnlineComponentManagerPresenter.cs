/*
 * Builds an online catalog of macros and network devices from two XML config files and installs
 * the user's selected entries into the open project or the local library. LoadOnlineComponentsInfo
 * passes each config download to the proxy, and the proxy's callback hands the local file to
 * LoadComponentsFromConfig, which deserializes the entries and adds them to ManagerComponents with
 * selection, project-state and status observation set up. LoadSelectedComponents skips entries
 * already installed at the destination, then sends macros and devices down separate paths; every
 * file written to disk goes through LoadFileToPath, which rejects paths leaving the target folder.
 * Results and failures are reported through the shared message log, and selection changes load
 * metadata and an optional description file for display.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.General.Interfaces;
using Owen.General.OnlineDescriptions;
using Owen.Updater;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AQteck.InterfaceRs485.Models;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    /// <summary>
    /// Works only with ComponentManagerOnlineEntity items. IsReadyToInstalling is cleared for the
    /// whole run of LoadSelectedComponents.
    /// </summary>
    public class OnlineComponentManagerPresenter : ComponentManagerBasePresenter<ComponentManagerOnlineEntity>
    {
        /// <summary>
        /// Both catalogs use this same file name and differ only in the base address they are
        /// fetched from.
        /// </summary>
        private const string ConfigFileName = "config.xml";
        private readonly IMessageLog _logger;
        private readonly ComponentManagerOnlineProxy _proxy;
        private readonly ImportComponentToProjectService _importComponentToProject;
        private readonly ComponentManagerProjectStatusSynchronizer _synchronizer;
        private readonly IIndexFileNameIfNeededService _indexFileNameIfNeeded;

        /// <summary>
        /// Raised only by a library load that wrote at least one file.
        /// </summary>
        public event EventHandler ComponentsAddedToLibraryEvent;

        public OnlineComponentManagerPresenter(
            ImportComponentToProjectService importComponentToProject, 
            ISelectionHeaderView view, 
            IMessageLog logger,
            ComponentManagerOnlineProxy proxy,
            ComponentManagerProjectStatusSynchronizer synchronizer,
            IIndexFileNameIfNeededService indexFileNameIfNeeded)
            : base(view)
        {
            _importComponentToProject = importComponentToProject;
            _synchronizer = synchronizer;
            _indexFileNameIfNeeded = indexFileNameIfNeeded;
            _proxy = proxy;
            _logger = logger;
        }

        public void LoadOnlineComponentsInfo()
        {
            // Captured on the calling thread before StartNew, because inside the pool task
            // SynchronizationContext.Current is normally null; the proxy receives it with each
            // request.
            var context = SynchronizationContext.Current;

            // The method returns at once; inside the task the device config request starts only
            // after the macro config call has completed.
            Task.Factory.StartNew(async () =>
            {
                await _proxy.GetLocalFileName(Brand.Current.GetOnlineMacroesAddress(), ConfigFileName,
                    LoadComponentsFromConfig<OnlineMacro>,
                    _ =>
                    {
                        // No context is passed to AddError, so the message is logged on whatever
                        // thread the proxy runs this callback on.
                        AddError(Resources.MacroConfigLoadingError);
                    }, context);
                await _proxy.GetLocalFileName(Brand.Current.GetOnlineNetDevicesAddress(), ConfigFileName,
                    LoadComponentsFromConfig<OnlineLibraryNetDevice>,
                    _ =>
                    {
                        AddError(Resources.DeviceConfigLoadingError);
                    }, context);
            });
        }

        /// <summary>
        /// T selects both the XML element type and which error message is reported on failure.
        /// </summary>
        private void LoadComponentsFromConfig<T>(string configFileName) where T : ComponentManagerOnlineEntity
        {
            try
            {
                using var fileStream = new FileStream(configFileName, FileMode.Open);
                var onlineEntities = DeserializeListOnlineEntities<T>(fileStream).ToArray();

                // An empty list is treated like malformed XML: throwing here sends it to the same
                // catch and message.
                if (!onlineEntities.Any())
                {
                    throw new SerializationException();
                }

                AddComponents(onlineEntities);
            }
            catch (Exception)
            {
                // Any failure here, such as a missing file, bad XML or an empty list, becomes one
                // message chosen only by T.
                AddError(typeof(T) == typeof(OnlineMacro) ? Resources.MacroConfigError : Resources.DeviceConfigError);
            }
        }

        private void AddComponents(IEnumerable<ComponentManagerOnlineEntity> components)
        {
            // Materialized once so the same objects are set up in the loop and then added to
            // ManagerComponents.
            var list = components.ToList();

            foreach (var onlineEntity in list)
            {
                onlineEntity.Tags.Add(onlineEntity.GroupName);
                SelectionManager.SubscribeToSelectionEvent(onlineEntity);
                // Initial project state comes from whether the import service already contains
                // this resource.
                SetProjectState(onlineEntity);
                _synchronizer.ObserveStatus(onlineEntity);
            }

            // Added only after every item is set up, then a single categories-changed notification
            // covers the whole batch.
            ManagerComponents.AddRange(list);
            FireCategoriesChanging();
        }

        private void SetProjectState<T>(T descriptor) where T : ComponentManagerOnlineEntity
        {
            SetInstalledState(descriptor, _importComponentToProject.ContainsResource(descriptor), LoadDestination.ToProject);
        }

        private static IEnumerable<T> DeserializeListOnlineEntities<T>(Stream stream) where T : ComponentManagerOnlineEntity
        {
            // The XML root must be the one XmlSerializer expects for List<T>. A result that is not
            // an IList<T> becomes null, and ToArray in the caller then throws into its catch.
            var listSerializer = new XmlSerializer(typeof(List<T>));
            return listSerializer.Deserialize(stream) as IList<T>;
        }

        /// <summary>
        /// Already-installed selections are reported without downloading. The rest are routed by
        /// destination, and IsReadyToInstalling is restored in finally even on the early return or
        /// an exception.
        /// </summary>
        public async Task LoadSelectedComponents(LoadDestination destination)
        {
            _logger.ClearMessages();
            IsReadyToInstalling = false;
            try
            {
                // A selected entry already installed at this destination is deselected and
                // reported as loaded.
                foreach (var component in ManagerComponents.GetOriginalItems().Where(c => c.IsSelected && IsLoaded(c, destination)))
                {
                    component.IsSelected = false;
                    AddSuccess(String.Format(Resources.ComponentSuccesfullyLoaded, component.Name));
                }

                // Whatever is still selected after the pass above needs an actual download or
                // import.
                var notInstalledComponents = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected).ToList();

                if (notInstalledComponents.Count == 0)
                {
                    return;
                }

                foreach (var notInstalledcomponent in notInstalledComponents)
                {
                    // The installed state for this destination is set to null before any work
                    // starts.
                    SetInstalledState(notInstalledcomponent, null, destination);
                    if (notInstalledcomponent is OnlineMacro)
                    {
                        // Sent before the download, so a macro is counted here even if loading it
                        // later fails.
                        AnalyticsFacade.Instance.SendEvent("MacroDownload", notInstalledcomponent.Name);
                    }
                }

                if (destination == LoadDestination.ToProject)
                {
                    await LoadSelectedComponentsToProject(notInstalledComponents);
                }
                else
                {
                    var counter = await LoadSelectedComponentsToLibrary(notInstalledComponents);

                    // For example, three selected devices with one file written gives counter 1,
                    // and the event fires once.
                    if (counter > 0)
                    {
                        ComponentsAddedToLibraryEvent?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        private bool IsLoaded(ComponentManagerOnlineEntity component, LoadDestination destination)
        {
            // The states are nullable, so both null and false count as not loaded.
            if ((destination == LoadDestination.ToProject && component.InProjectState == true) ||
                (destination == LoadDestination.ToLibrary && component.InLibraryState == true))
            {
                return true;
            }

            return false;
        }

        private async Task LoadSelectedComponentsToProject(List<ComponentManagerOnlineEntity> notInstalledComponents)
        {
            // Macros are imported first, then devices are downloaded, each batch awaited in turn.
            await LoadMacroesToProject(notInstalledComponents.OfType<OnlineMacro>()).WithAggregatedExceptions();
            // Despite its name, this loader uses the network devices address and serves only
            // device files.
            var macroLoader = new LoaderOfUpdates(Brand.Current.GetOnlineNetDevicesAddress());
            var devicesDescriptions = notInstalledComponents.OfType<OnlineLibraryNetDevice>();
            await LoadDeviceToProject(macroLoader, devicesDescriptions).WithAggregatedExceptions();
        }

        private async Task LoadMacroesToProject(IEnumerable<OnlineMacro> notInstalledMacroes)
        {
            foreach (var notInstalledcomponent in notInstalledMacroes)
            {
                try
                {
                    // One online macro file can yield several macros. Each is matched to a list
                    // entry by UniqueId, and matches are marked as in the project.
                    var macroes = (await _importComponentToProject.ImportMacroFromOnlineLibrary(notInstalledcomponent.FileName)).ToList();

                    foreach (var macro in macroes)
                    {
                        var component = ManagerComponents.GetOriginalItems()
                            .FirstOrDefault(c => c.UniqueId == macro.UniqueId);
                        if (component != null)
                        {
                            component.InProjectState = true;
                        }
                        AddSuccess(string.Format(Resources.MacroLoadedToProject, macro.MetaData.Name));
                    }
                    // The entry counts as in the project only if at least one macro was imported.
                    // It is deselected either way.
                    notInstalledcomponent.InProjectState = macroes.Any();
                    notInstalledcomponent.IsSelected = false;
                }
                catch (WebException)
                {
                    notInstalledcomponent.InProjectState = false;
                    AddError(string.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
                }
                catch (Exception e)
                {
                    notInstalledcomponent.InProjectState = false;
                    AddError(string.Format(Resources.MacroLoadFail, notInstalledcomponent.Name));
                    AddError(e.GetBaseException().ToString());
                }
            }
        }

        private async Task LoadDeviceToProject(LoaderOfUpdates loader, IEnumerable<ComponentManagerOnlineEntity> notInstalledComponents)
        {
            foreach (var notInstalledcomponent in notInstalledComponents)
            {
                try
                {
                    // Device files are saved under LocalNetDevicesPath and then registered with
                    // the import service as a template by UniqueId.
                    var deviceFile = await LoadFileToPath(notInstalledcomponent.FileName, loader, Brand.Current.LocalNetDevicesPath).WithAggregatedExceptions();
                    // If no file exists at the returned path, the entry stays selected, its state
                    // is left as is, and no message is logged.
                    if (File.Exists(deviceFile))
                    {
                        AddSuccess(String.Format(Resources.DeviceLoadedToProject, notInstalledcomponent.Name, Brand.Current.LocalNetDevicesPath));
                        notInstalledcomponent.InProjectState = true;
                        notInstalledcomponent.IsSelected = false;
                        _importComponentToProject.AddDeviceTemplate(notInstalledcomponent.UniqueId, deviceFile);
                    }
                }
                catch (Exception)
                {
                    // Any failure, including the folder check in LoadFileToPath throwing
                    // IOException, is reported as a missing file.
                    AddError(String.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
                    notInstalledcomponent.InProjectState = false;
                }
            }
        }

        private async Task<int> LoadSelectedComponentsToLibrary(List<ComponentManagerOnlineEntity> notInstalledComponents)
        {
            var counter = 0;

            var destination = LoadDestination.ToLibrary;
            // For ToLibrary this resolves to LibraryComponentAdress; macros and devices are both
            // written there.
            var destinationPath = GetDestinationPath(destination);

            foreach (var notInstalledcomponent in notInstalledComponents)
            {
                SetInstalledState(notInstalledcomponent, null, destination);
            }

            // Macros and devices are fetched from different base addresses but written to the same
            // folder.
            var loader = new LoaderOfUpdates(Brand.Current.GetOnlineMacroesAddress());
            var notInstalledMacroes = notInstalledComponents.OfType<OnlineMacro>();
            // The total is the number of files written, e.g. two macros plus one device gives 3.
            counter += await LoadComponents(loader, notInstalledMacroes, destinationPath);

            var loaderLibraries = new LoaderOfUpdates(Brand.Current.GetOnlineNetDevicesAddress());
            var notInstalledDevices = notInstalledComponents.OfType<OnlineLibraryNetDevice>();
            counter += await LoadComponents(loaderLibraries, notInstalledDevices, destinationPath);
            return counter;
        }

        private async Task<int> LoadComponents(LoaderOfUpdates loader, IEnumerable<ComponentManagerOnlineEntity> notInstalledComponents, string destinationPath)
        {
            var counter = 0;
            
            foreach (var notInstalledcomponent in notInstalledComponents)
            {
                try
                {
                    var libraryFileName = await LoadFileToPath(notInstalledcomponent.FileName, loader, destinationPath).WithAggregatedExceptions();

                    // Only a file that exists after the copy counts. On failure the entry keeps
                    // its selection, and no library state is changed here.
                    if (File.Exists(libraryFileName))
                    {
                        AddSuccess(String.Format(Resources.ComponentLoadedToLibrary, notInstalledcomponent.Name));
                        notInstalledcomponent.IsSelected = false;
                        counter++;
                    }
                }
                catch (Exception)
                {
                    AddError(string.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
                }
            }

            return counter;
        }

        private async Task<string> LoadFileToPath(string componentFileName, LoaderOfUpdates loader, string destination)
        {
            // The remote stream is opened before any path checks, so a failed download throws
            // before anything is written.
            await using var stream = await loader.OpenFileAsync(componentFileName);
            var fullName = Path.Combine(destination, componentFileName);
            // Path.Combine returns componentFileName itself if it is rooted, and ".." segments can
            // climb out. For example, destination "C:\Lib" with "..\x.xml" resolves to "C:\x.xml",
            // fails the check and throws.
            if (!IsInsideFolder(destination, fullName))
            {
                throw new IOException(componentFileName);
            }
            // The indexing service may return a different name, so the result is checked against
            // the folder again.
            fullName = _indexFileNameIfNeeded.Index(fullName);
            if (!IsInsideFolder(destination, fullName))
            {
                throw new IOException(componentFileName);
            }
            
            var directoryName = Path.GetDirectoryName(fullName);
            // Needed when componentFileName contains subfolders that do not exist yet under the
            // destination.
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            
            // FileMode.Create overwrites any file already at fullName.
            using var libraryFileStream = new FileStream(fullName, FileMode.Create, FileAccess.Write, FileShare.Write, 4096,
                FileOptions.Asynchronous);

            await stream.CopyToAsync(libraryFileStream);
            return fullName;
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // An empty base folder means the current directory.
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // A trailing separator stops "C:\Lib" from matching "C:\Library\x"; the comparison
            // ignores case.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Within this class it is called only with ToLibrary.
        /// </summary>
        private static string GetDestinationPath(LoadDestination destination)
        {
            return destination == LoadDestination.ToProject
                ? Brand.Current.LocalNetDevicesPath
                : Brand.Current.LibraryComponentAdress;
        }

        /// <summary>
        /// With no context the message is logged directly; otherwise it is posted to that context.
        /// Every call in this class omits the context.
        /// </summary>
        private void AddError(string message, SynchronizationContext context = null)
        {
            if (context == null)
            {
                _logger.AddError(message);
            }
            else
            {
                context.Post(_ => _logger.AddError(message), null);
            }
        }
        
        private void AddSuccess(string message, SynchronizationContext context = null)
        {
            if (context == null)
            {
                _logger.AddSuccess(message);
            }
            else
            {
                context.Post(_ => _logger.AddSuccess(message), null);
            }
        }

        /// <summary>
        /// The async void handler catches its own exceptions in the try below. A selection that is
        /// not an online entity clears the metadata display.
        /// </summary>
        public async void OnSelectedComponentChanged(object currentRowDataBoundItem)
        {
            if (!(currentRowDataBoundItem is ComponentManagerOnlineEntity onlineComponent))
            {
                FireMetaDataSelectionChanged(null, null);
                return;
            }

            try
            {
                // Devices use the device address; every other type uses the macro address.
                var path = onlineComponent.Type == ComponentTypesEnum.Device
                    ? Brand.Current.GetOnlineNetDevicesAddress()
                    : Brand.Current.GetOnlineMacroesAddress();

                // Any type other than Macro or Device throws NotSupportedException, which ends in
                // the catch below.
                IViewableMetaData metaData = onlineComponent.Type switch
                {
                    ComponentTypesEnum.Macro => await LoadMacroMetaData(onlineComponent.FileMetaData, path),
                    ComponentTypesEnum.Device => await LoadDeviceMetaData(onlineComponent.FileMetaData, path),
                    _ => throw new NotSupportedException()
                };             

                // Without a description file, only the metadata is shown.
                if (string.IsNullOrEmpty(onlineComponent.FileDescription))
                {
                    FireMetaDataSelectionChanged(metaData, null);
                    return;
                }

                // The proxy's success callback receives the description's local file name. On
                // failure the metadata is still shown, with no description.
                await _proxy.GetLocalFileName(path, onlineComponent.FileDescription,
                    s => { FireMetaDataSelectionChanged(metaData, s); }, _ =>
                    {
                        FireMetaDataSelectionChanged(metaData, null);
                    }, SynchronizationContext.Current);
            }
            catch (Exception)
            {
                // The log is cleared first, so this error is the only message shown.
                _logger.ClearMessages();
                AddError(string.Format(Resources.ComponentMetaDataMissingFileError, onlineComponent.Name));
                FireMetaDataSelectionChanged(null, null);
            }
        }

        private static async Task<DeviceMetaData> LoadDeviceMetaData(string metaDataFileName, string path)
        {
            // The whole metadata file is buffered in memory before the reader parses it.
            using var metaDataStream = new MemoryStream();
            await LoadMetaDataToStream(metaDataStream, metaDataFileName, path);

            var metaDataReader = new DeviceMetaDataReader();
            return await metaDataReader.ReadFromStreamAsync(metaDataStream);
        }

        private static async Task<MacroMetaData> LoadMacroMetaData(string metaDataFileName, string path)
        {
            using var metaDataStream = new MemoryStream();
            await LoadMetaDataToStream(metaDataStream, metaDataFileName, path);

            var metaDataReader = new MacroMetaDataReader();
            return await metaDataReader.ReadFromStreamAsync(metaDataStream);
        }

        private static async Task LoadMetaDataToStream(Stream metaDataStream, string metaDataFileName, string path)
        {
            // A new loader is created for each call, using the base address chosen by the caller.
            var loader = new LoaderOfUpdates(path);
            await using var webFileStream = await loader.OpenFileAsync(metaDataFileName);
            await webFileStream.CopyToAsync(metaDataStream);
        }
    }
}
