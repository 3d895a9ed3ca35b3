/*
 * Keeps a library of component files in a folder on disk. It reads each file's metadata, shows the
 * components in the manager list, and copies selected ones into the project, another folder or out
 * of the library. Loading scans the folder for macro and device template files. Each valid zip is
 * registered in a map from unique id and modification id to file path. Files without a metadata
 * entry are held back as old-format files, and Loaded fires only after they are reformatted.
 * Install, remove and export all find the file behind a list entry through that map, so an entry
 * must be registered before any of them can act on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AQteck.InterfaceRs485.Models;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Properties;
using Resources = ProgramRelayFBD.Properties.Resources;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class ComponentLibraryPresenter : ComponentManagerBasePresenter<ComponentMetaDataBase>,
    IComponentLibraryPresenter
{
    /// <summary>
    /// Static, so it is read from Brand.Current once per type, not per presenter instance.
    /// </summary>
    private static readonly string LibraryPath = Brand.Current.LibraryComponentAdress;
    /// <summary>
    /// Maps unique id to modification id to file path. Two modifications of one component live side
    /// by side, e.g. {A: {m1: "x.tpl", m2: "y.tpl"}}, while a second file with the same id pair is
    /// not registered.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.Dictionary<Guid, string>> _componentFiles;
    private readonly DeviceMetaDataReader _deviceMetaDataReader;
    private readonly ImportComponentToProjectService _importComponentToProject;
    private readonly IIndexFileNameIfNeededService _indexFileNameIfNeeded;
    /// <summary>
    /// Filled by a load pass with device files that have no metadata entry, handed to the reformat
    /// command, then cleared.
    /// </summary>
    private readonly System.Collections.Generic.List<string> _oldDeviceFiles;
    private readonly OldComponentFileNameConverter _oldComponentFileNameConverter;
    private readonly System.Collections.Generic.List<string> _oldMacroFiles;


    private readonly HidingOuputLogPresenter _outputLogPresenter;
    private readonly ComponentManagerProjectStatusSynchronizer _synchronizer;
    private readonly MacroMetaDataReader _macroMetaDataReader;
    private readonly IReadFromFileService _readFromFileService;

    public ComponentLibraryPresenter(
        ImportComponentToProjectService importComponentToProject,
        ISelectionHeaderView view,
        HidingOuputLogPresenter logger,
        ComponentManagerProjectStatusSynchronizer synchronizer,
        IReadFromFileService readFromFileService,
        IIndexFileNameIfNeededService indexFileNameIfNeeded)
        : base(view)
    {
        _importComponentToProject = importComponentToProject;
        _synchronizer = synchronizer;
        // Only this dependency is null-checked here; the others are stored as given.
        _readFromFileService = readFromFileService ?? throw new ArgumentNullException(nameof(readFromFileService));
        _indexFileNameIfNeeded = indexFileNameIfNeeded;
        _outputLogPresenter = logger;
        _oldMacroFiles = new System.Collections.Generic.List<string>();
        _oldDeviceFiles = new System.Collections.Generic.List<string>();
        _componentFiles = new System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.Dictionary<Guid, string>>();
        _macroMetaDataReader = new MacroMetaDataReader();
        _deviceMetaDataReader = new DeviceMetaDataReader();
        _oldComponentFileNameConverter = new OldComponentFileNameConverter();
    }

    public event EventHandler Loaded;
    public event EventHandler OldComponentFoundEvent;

    /// <summary>
    /// Runs both scans at once, then raises exactly one of two events: OldComponentFoundEvent when
    /// any file needs reformatting, Loaded otherwise. In the first case Loaded is deferred until
    /// ReformatOldComponents finishes.
    /// </summary>
    public async void LoadLibraryComponentsInfo()
    {
        CreateLibraryDirectoryIfNeeded();
        await Task.WhenAll(
            TryLoadComponents(LibraryPath, "*.tpl*", _oldMacroFiles, LoadMacroComponent),
            TryLoadComponents(LibraryPath, "*.dvtp*", _oldDeviceFiles, LoadDeviceTemplateComponent));
        if (_oldMacroFiles.Any() || _oldDeviceFiles.Any())
        {
            OldComponentFoundEvent?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            FireLoaded();
        }
    }

    /// <summary>
    /// Cancellation is swallowed, so the old-file lists are cleared and Loaded fires even when the
    /// command stopped early. Any file left unconverted is found again as old-format on the next
    /// scan, because each scan clears and refills the lists.
    /// </summary>
    public async Task ReformatOldComponents(ICommandAsyncProcessor<ReformatBinaryFormatComponentsCommand> processor,
        System.Threading.CancellationToken token)
    {
        SetProgressValue(0, Resources.ReformatLibraryComponents);
        try
        {
            await processor.Handle(new ReformatBinaryFormatComponentsCommand(_oldMacroFiles, _oldDeviceFiles), token);
        }
        catch (OperationCanceledException)
        {
        }

        _oldMacroFiles.Clear();
        _oldDeviceFiles.Clear();
        FireLoaded();
    }

    /// <summary>
    /// Skips the file when its unique and modification id pair is already registered, so the same
    /// component found at a second path is not listed twice.
    /// </summary>
    public async Task LoadMacroComponent(string componentFile)
    {
        var metaData = await _readFromFileService.Read(componentFile,
            stream => _macroMetaDataReader.ReadFromZipStreamAsync(stream));
        if (IsComponentLoaded(metaData)) return;
        AddComponentToLibrary(metaData, componentFile);
    }

    public async Task LoadDeviceTemplateComponent(string componentFile)
    {
        var metaData = await _readFromFileService.Read(componentFile,
            stream => _deviceMetaDataReader.ReadFromZipStreamAsync(stream));
        if (IsComponentLoaded(metaData)) return;
        AddComponentToLibrary(metaData, componentFile);
    }

    /// <summary>
    /// Registers the path before tagging and adding to the list, so later install, export and
    /// remove lookups by id pair find it. Components with an empty group name get the group-missing
    /// text as their tag.
    /// </summary>
    private void AddComponentToLibrary(ComponentMetaDataBase metaData, string componentFile)
    {
        AddComponentToDictionary(metaData, componentFile);
        metaData.Tags.Add(string.IsNullOrEmpty(metaData.GroupName)
            ? Resources.ComponentGroupMissing
            : metaData.GroupName);
        SetProjectStatus(metaData, _importComponentToProject.ContainsResourceByMetaData(metaData));
        InitializeComponent(metaData);
    }

    /// <summary>
    /// True only when both the unique id and the modification id are present; an outer key left
    /// with an empty inner map counts as not loaded.
    /// </summary>
    private bool IsComponentLoaded(ComponentMetaDataBase componentMetaData)
    {
        return _componentFiles.ContainsKey(componentMetaData.UniqueId) &&
               _componentFiles[componentMetaData.UniqueId].ContainsKey(componentMetaData.ModificationId);
    }

    private void AddComponentToDictionary(ComponentMetaDataBase componentMetaData, string componentFile)
    {
        // The first modification of a component creates the inner map; later ones add to it or
        // replace the path of an existing modification id.
        if (!_componentFiles.ContainsKey(componentMetaData.UniqueId))
        {
            _componentFiles[componentMetaData.UniqueId] = new System.Collections.Generic.Dictionary<Guid, string> { { componentMetaData.ModificationId, componentFile } };
            return;
        }

        _componentFiles[componentMetaData.UniqueId][componentMetaData.ModificationId] = componentFile;
    }

    /// <summary>
    /// Hooks selection and project-status tracking before the component joins the list, then asks
    /// for the category list to be rebuilt.
    /// </summary>
    private void InitializeComponent(ComponentMetaDataBase component)
    {
        SelectionManager.SubscribeToSelectionEvent(component);
        _synchronizer.ObserveStatus(component);
        ManagerComponents.Add(component);
        FireCategoriesChanging();
    }

    /// <summary>
    /// IsReadyToInstalling stays false for the whole run and is reset in finally, even when an
    /// import throws. Components already in the project are only deselected and reported as loaded,
    /// with no copying.
    /// </summary>
    public async Task LoadSelectedComponentsToProject()
    {
        IsReadyToInstalling = false;
        try
        {
            var installedComponents = ManagerComponents.GetOriginalItems()
                .Where(c => c.IsSelected && c.InProjectState == true);
            foreach (var component in installedComponents)
            {
                component.IsSelected = false;
                AddSuccess(string.Format(Resources.ComponentSuccesfullyLoaded, component.Name));
            }

            var notInstalledComponents = ManagerComponents.GetOriginalItems()
                .Where(c => c.IsSelected && c.InProjectState == false).ToList();

            if (notInstalledComponents.Count == 0)
                return;

            // Every pending component is switched to the to-project destination before any file is
            // read, and only then are macros and device templates processed.
            foreach (var component in notInstalledComponents)
                SetInstalledState(component, null, LoadDestination.ToProject);

            // Macros are picked out by their runtime type, devices by their Type value, so each
            // pending component goes through at most one of the two loaders.
            await LoadMacroesToProject(notInstalledComponents.OfType<MacroMetaData>(), _readFromFileService);
            LoadDeviceToProject(notInstalledComponents.Where(c => c.Type == ComponentTypesEnum.DeviceTemplate));
        }
        finally
        {
            IsReadyToInstalling = true;
        }
    }

    /// <summary>
    /// Each macro is handled on its own: a failure sets its status to false and logs it, and the
    /// loop goes on with the next macro.
    /// </summary>
    private async Task LoadMacroesToProject(IEnumerable<MacroMetaData> notInstalledMacros,
        IReadFromFileService readFromFile)
    {
        foreach (var notInstalledMacro in notInstalledMacros)
        {
            try
            {
                // Checked again here because status can change while earlier macros in the same
                // loop are imported.
                if (notInstalledMacro.InProjectState == true)
                {
                    notInstalledMacro.IsSelected = false;
                    continue;
                }

                // The path comes from the id map, so a component with no registered file throws
                // KeyNotFoundException and falls to the general catch.
                await readFromFile.Read(_componentFiles[notInstalledMacro.UniqueId][notInstalledMacro.ModificationId],
                    async stream =>
                    {
                        var macroes =
                            (await _importComponentToProject.ImportMacroFromOfflineLibrary(stream).WithAggregatedExceptions()).ToList();
                        if (macroes.Any())
                        {
                            AddSuccess(string.Format(Resources.MacroLoadedToProject,
                                notInstalledMacro.Name));
                            notInstalledMacro.IsSelected = false;
                        }
                        else
                        {
                            // An import that yields no macros marks the component as not in the
                            // project but leaves it selected.
                            notInstalledMacro.InProjectState = false;
                        }

                        // After an import, every list entry sharing an imported macro's unique id
                        // is checked against the project again. Its other modifications can change
                        // status too.
                        foreach (var macro in macroes)
                        {
                            var componentWithSameGuid =
                                ManagerComponents.GetOriginalItems().Where(c => c.UniqueId == macro.UniqueId);

                            foreach (var c in componentWithSameGuid)
                                SetProjectStatus(c,
                                    _importComponentToProject.ContainsResourceByMetaData(c));
                        }
                    });
            }
            catch (FileNotFoundException)
            {
                SetProjectStatus(notInstalledMacro, false);
                AddErrorToLog(string.Format(Resources.MacroFileMissing, notInstalledMacro.Name));
            }
            catch (DirectoryNotFoundException)
            {
                SetProjectStatus(notInstalledMacro, false);
                AddErrorToLog(string.Format(Resources.MacroFileMissing, notInstalledMacro.Name));
            }
            catch (AggregateException e)
            {
                SetProjectStatus(notInstalledMacro, false);
                AddErrorToLog(string.Format(Resources.MacroLoadFail, notInstalledMacro.Name));
                AddErrorToLog(e.Flatten().GetBaseException().ToString());
            }
            catch (Exception)
            {
                SetProjectStatus(notInstalledMacro, false);
                AddErrorToLog(string.Format(Resources.MacroLoadFail, notInstalledMacro.Name));
            }
        }
    }

    private static void SetProjectStatus(ComponentMetaDataBase componentMetaData, bool state)
    {
        componentMetaData.InProjectState = state;
    }

    /// <summary>
    /// File.Copy is called without overwrite, so an existing target name raises an exception. That
    /// exception lands in the catch, which logs the device-missing message and sets status to
    /// false.
    /// </summary>
    private void LoadDeviceToProject(IEnumerable<ComponentMetaDataBase> notInstalledComponents)
    {
        foreach (var component in notInstalledComponents)
        {
            try
            {
                if (!Directory.Exists(Brand.Current.LocalNetDevicesPath))
                    Directory.CreateDirectory(Brand.Current.LocalNetDevicesPath);
                var sourceFileName = _componentFiles[component.UniqueId][component.ModificationId];
                var destFileName =
                    Path.Combine(Brand.Current.LocalNetDevicesPath, Path.GetFileName(sourceFileName));
                // The index service may rename the target within the devices folder before
                // copying.
                destFileName = _indexFileNameIfNeeded.Index(destFileName);
                File.Copy(sourceFileName, destFileName);
                // Success and registration with the import service happen only when the copied
                // file can be found at the target.
                if (File.Exists(destFileName))
                {
                    AddSuccess(string.Format(Resources.DeviceLoadedToProject, component.Name,
                        Brand.Current.LocalNetDevicesPath));
                    component.InProjectState = true;
                    component.IsSelected = false;
                    _importComponentToProject.AddDeviceTemplate(component.UniqueId, destFileName);
                }
            }
            catch (Exception)
            {
                AddErrorToLog(string.Format(Resources.DeviceFileMissing, component.Name));
                component.InProjectState = false;
            }
        }
    }

    public void AddErrorToLog(string message)
    {
        _outputLogPresenter.AddError(message);
    }

    /// <summary>
    /// Makes the progress display visible and sets its value and text together; HideProgress undoes
    /// all three.
    /// </summary>
    public void SetProgressValue(int value, string text)
    {
        _outputLogPresenter.ProgressVisible = true;
        _outputLogPresenter.ProgressValue = value;
        _outputLogPresenter.ProgressText = text;
    }

    public void HideProgress()
    {
        _outputLogPresenter.ProgressVisible = false;
        _outputLogPresenter.ProgressValue = 0;
        _outputLogPresenter.ProgressText = string.Empty;
    }

    public void AddSuccess(string message)
    {
        _outputLogPresenter.AddSuccess(message);
    }

    public void FireLoaded()
    {
        Loaded?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Each selected entry is removed from the list and its subscriptions before its file is
    /// deleted. A failed delete therefore still drops it from the list, and only the error is
    /// logged. The inner map entry is removed only after a successful delete.
    /// </summary>
    public void RemoveSelectedComponents()
    {
        IsReadyToInstalling = false;
        try
        {
            var selectedComponents = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected).ToList();
            foreach (var component in selectedComponents)
            {
                RemoveComponent(component);
                try
                {
                    File.Delete(_componentFiles[component.UniqueId][component.ModificationId]);

                    // Only the modification entry is removed; the outer key can stay with an empty
                    // map, which IsComponentLoaded treats as not loaded.
                    _componentFiles[component.UniqueId].Remove(component.ModificationId);
                    AddSuccess(string.Format(Resources.ComponentRemoved, component.Name));
                }
                catch (Exception)
                {
                    AddErrorToLog(string.Format(Resources.ComponentRemoveError, component.Name));
                }
            }
        }
        finally
        {
            // When the list ends up empty, the filter is cleared and categories rebuilt so no
            // stale filter or category is left showing.
            if (!ManagerComponents.Any())
            {
                ClearFilter();
                FireCategoriesChanging();
            }

            IsReadyToInstalling = true;
        }
    }

    private void RemoveComponent(ComponentMetaDataBase component)
    {
        _synchronizer.Unsubscribe(component);
        SelectionManager.UnSubscribeToSelectionEvent(component);
        ManagerComponents.Remove(component);
    }

    /// <summary>
    /// An empty dialog result returns before copying or rescanning. Otherwise each file is copied
    /// into the library under an indexed name, a failure skips only that file, and the whole
    /// library is scanned again so new files get registered.
    /// </summary>
    public async Task ImportComponents(Func<string[]> openFileDialog)
    {
        CreateLibraryDirectoryIfNeeded();
        var openedFiles = openFileDialog();
        if (openedFiles.Length == 0)
            return;
        foreach (var sourceFile in openedFiles)
        {
            try
            {
                var destinationFile = _indexFileNameIfNeeded.Index(Path.Combine(LibraryPath, Path.GetFileName(sourceFile)));
                await CopyFileAsync(sourceFile, destinationFile);
            }
            catch (Exception)
            {
                AddErrorToLog(string.Format(Resources.LibraryImportCopyException, sourceFile));
            }
        }

        LoadLibraryComponentsInfo();
    }

    /// <summary>
    /// A null folder means the dialog was cancelled. Each selected component is copied on its own,
    /// and success deselects it.
    /// </summary>
    public async Task ExportComponents(Func<string> selectFolderDialog)
    {
        var selectedComponents = ManagerComponents.Where(c => c.IsSelected).ToList();
        if (!selectedComponents.Any())
            return;
        var path = selectFolderDialog();
        if (path == null)
            return;
        foreach (var componentMetaData in selectedComponents)
        {
            try
            {
                var sourceFile = _componentFiles[componentMetaData.UniqueId][componentMetaData.ModificationId];
                var destinationFile = _indexFileNameIfNeeded.Index(Path.Combine(path, Path.GetFileName(sourceFile)));
                await CopyFileAsync(sourceFile, destinationFile);
                AddSuccess(string.Format(Resources.ExportFromLibrarySuccess, componentMetaData.Name, destinationFile));
                componentMetaData.IsSelected = false;
            }
            catch (KeyNotFoundException)
            {
                AddErrorToLog(string.Format(Resources.LibraryExportFileMissing, componentMetaData.Name));
            }
            catch (FileNotFoundException)
            {
                AddErrorToLog(string.Format(Resources.LibraryExportFileMissing, componentMetaData.Name));
            }
            catch (UnauthorizedAccessException)
            {
                AddErrorToLog(string.Format(Resources.LibraryExportWriteError, componentMetaData.Name, path));
            }
            catch (Exception)
            {
                AddErrorToLog(string.Format(Resources.LibraryExportUnknownException, componentMetaData.Name));
            }
        }
    }

    /// <summary>
    /// The source is opened with FileShare.ReadWrite so a file that another process holds open for
    /// writing can still be read. File.Create truncates any existing destination file, so callers
    /// pass a name from the index service.
    /// </summary>
    private static async Task CopyFileAsync(string sourcePath, string destinationPath)
    {
        using Stream source = File.Open(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
            destination = File.Create(destinationPath);
        await source.CopyToAsync(destination);
    }

    /// <summary>
    /// A lack of access is logged instead of thrown. The scans then skip the folder if it still
    /// does not exist.
    /// </summary>
    private void CreateLibraryDirectoryIfNeeded()
    {
        try
        {
            if (!Directory.Exists(LibraryPath))
                Directory.CreateDirectory(LibraryPath);
        }
        catch (UnauthorizedAccessException)
        {
            AddErrorToLog(string.Format(Resources.UnAutorizedDirectory, LibraryPath));
        }
    }

    /// <summary>
    /// Clears the old-file list before scanning, so each pass reports only what it finds. Files are
    /// searched in all subfolders, and names flagged by the old-name converter are excluded.
    /// </summary>
    private async Task TryLoadComponents(string path, string searchPattern,
        System.Collections.Generic.ICollection<string> oldVersionFiles,
        Func<string, Task> loadComponentByFileName)
    {
        oldVersionFiles.Clear();
        if (!Directory.Exists(path))
            return;
        foreach (var componentFile in Directory
                     .GetFiles(path, searchPattern, SearchOption.AllDirectories)
                     .Where(item => !_oldComponentFileNameConverter.IsOldComponent(item)))
        {
            try
            {
                // A path already present anywhere in the id map is skipped, so rescanning after an
                // import loads only new files.
                if (_componentFiles.Any(c => c.Value.ContainsValue(componentFile)))
                    continue;
                // Only a zip with a MetaData entry is loaded; every other matching file is treated
                // as old-format and queued for reformatting.
                if (Zipper.IsZipped(componentFile) && Zipper.ContainsEntry(componentFile, "MetaData"))
                {
                    await loadComponentByFileName(componentFile);
                    continue;
                }

                oldVersionFiles.Add(componentFile);
            }
            catch (Exception)
            {
                AddErrorToLog(string.Format(Resources.LibraryFileError, componentFile));
            }
        }
    }
}
