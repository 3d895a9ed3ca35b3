/*
 * Imports macro templates and device templates into the open project and its library panel. Macros
 * come from an offline library stream, an online library file, a local file or the clipboard. Each
 * path reads templates with the macro template reader, may drop those already stored, and hands
 * the rest to ImportMacros. ImportMacros asks IsExistMacro how to treat each macro, removes the
 * old library entry when a macro is replaced, stores the macro and adds its element to the
 * library's macro group. Device templates are kept as id-to-file entries, rebuilt from the device
 * folder by InitializeDeviceTemplates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.DeviceModules;
using AQteck.InterfaceRs485.Models;
using AQteck.MessageBox;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.General.OnlineDescriptions;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.PresentationLayer.Presenters;
using Svg;

#nullable enable
namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public sealed class ImportComponentToProjectService : IImportMacroToProjectService
{
    private readonly IMacroTemplateReader _macroTemplateReader;
    private readonly IDeviceTemplateRepository _deviceTemplateRepository;
    private readonly IFormView _formView;
    private readonly ILibraryPresenter _libraryPresenter;
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;
    private readonly IDomainEventAsyncHandler<MacroTemplateStoredEvent> _macroTemplateStoredEventHandler;

    public ImportComponentToProjectService(
        IMacroTemplateReader macroTemplateReader,
        IDeviceTemplateRepository deviceTemplateRepository,
        IFormView formView,
        ILibraryPresenter libraryPresenter,
        IDrawingDocumentRepository drawingDocumentRepo)
    {
        _macroTemplateReader = macroTemplateReader;
        _deviceTemplateRepository = deviceTemplateRepository;
        _formView = formView;
        _libraryPresenter = libraryPresenter;
        _drawingDocumentRepo = drawingDocumentRepo;
        // The handler is built here from the same presenter and repository but is registered only
        // while ImportMacros runs.
        _macroTemplateStoredEventHandler = new MacroTemplateStoredEventHandler(libraryPresenter, drawingDocumentRepo);
    }

    public bool ContainsResource(ComponentManagerOnlineEntity resource)
    {
        // A macro counts as present when its id is stored in any version, and a device template by
        // its id alone.
        return resource is OnlineMacro && _drawingDocumentRepo.ContainsMacro(resource.UniqueId)
               || resource is OnlineLibraryNetDevice && _deviceTemplateRepository.ContainsTemplate(resource.UniqueId);
    }

    public bool ContainsResourceByMetaData(ComponentMetaDataBase metaData)
    {
        // Unlike ContainsResource, this also passes the modification id for macros, so the version
        // is taken into account.
        return metaData.Type == ComponentTypesEnum.Macro &&
               _drawingDocumentRepo.ContainsMacro(metaData.UniqueId, metaData.ModificationId)
               || metaData.Type == ComponentTypesEnum.Device &&
               _deviceTemplateRepository.ContainsTemplate(metaData.UniqueId);
    }

    public async Task<IEnumerable<Macro>> ImportMacroFromOfflineLibrary(Stream macroFileStream)
    {
        // Templates whose id and last-update id are both already stored are dropped. If none
        // remain, including when the stream held no templates at all, InvalidOperationException is
        // thrown.
        var macroTemplates =
            (await _macroTemplateReader.ReadFromAsync(macroFileStream))
            .Where(m => !_drawingDocumentRepo.ContainsMacro(m.UniqueId, m.IdLastUpdating))
            .ToList();

        if (macroTemplates.Count == 0)
            throw new InvalidOperationException();

        return await ImportMacros(macroTemplates, _libraryPresenter);
    }

    public async Task<IEnumerable<Macro>> ImportMacroFromOnlineLibrary(string macroResourceName)
    {
        var retriver = new Owen.Updater.LoaderOfUpdates(
            Brand.Current.GetOnlineMacroesAddress(),
            null);

        // The download is copied into memory and rewound, so the reader works on a MemoryStream
        // that starts at position zero rather than on the download stream.
        using var copyStreamMemory = new MemoryStream();
        await using var macroStream =
            await retriver.OpenFileAsync(macroResourceName).WithAggregatedExceptions();
        await macroStream.CopyToAsync(copyStreamMemory).WithAggregatedExceptions();
        copyStreamMemory.Position = 0;

        var macroTemplates = (await _macroTemplateReader.ReadFromAsync(copyStreamMemory)).ToList();
        if (macroTemplates.Count == 0)
            throw new InvalidOperationException();

        // Filtering here is by id only. If every template already exists in some version, the full
        // list is returned without importing anything. For example, with 3 templates of which 1 is
        // new, only that one goes to ImportMacros.
        var macroList = macroTemplates.Where(m => !_drawingDocumentRepo.ContainsMacro(m.UniqueId)).ToList();
        return macroList.Count == 0 
            ? macroTemplates 
            : await ImportMacros(macroList, _libraryPresenter);
    }

    public async Task ImportMacroFromFile(FileStream macroTemplate)
    {
        // Rewinds the file so the copy starts at its first byte, wherever an earlier read left the
        // position. Nothing is filtered on this path, so every template goes to ImportMacros.
        macroTemplate.Seek(0, SeekOrigin.Begin);
        using var memory = new MemoryStream();
        await macroTemplate.CopyToAsync(memory);
        memory.Position = 0;

        var macroTemplates = (await _macroTemplateReader.ReadFromAsync(memory)).ToList();
        await ImportMacros(macroTemplates, _libraryPresenter);
    }

    public async Task ImportMacroFromClipboard(IEnumerable<Macro> macros)
    {
        // Passing false skips any existing macro whose version differs, instead of asking the user
        // whether to overwrite it.
        await ImportMacros(macros, _libraryPresenter, false);
    }

    public void AddDeviceTemplate(Guid templateId, string templateFileName)
    {
        // Removing before adding makes the id point to the newest file. With duplicate ids in the
        // folder, the file processed last wins.
        _deviceTemplateRepository.RemoveTemplate(templateId);
        _deviceTemplateRepository.AddTemplate(templateId, templateFileName);
    }

    /// <summary>
    /// Registers every device template of the user's device folder under the id its metadata
    /// carries, so the component managers see which templates the project already has. A template
    /// whose metadata cannot be read is reported in the log and left out.
    /// </summary>
    public async Task InitializeDeviceTemplates(HidingOuputLogPresenter logPresenter, IReadFromFileService readFromFileService,
        DeviceMetaDataReader deviceMetaDataReader)
    {
        // The repository is cleared first, so a missing folder leaves it empty.
        _deviceTemplateRepository.RemoveAllTemplates();
        if (!Directory.Exists(Brand.Current.LocalNetDevicesPath))
            return;

        // The pattern matches any extension that begins with dvtp.
        foreach (var templateFile in Directory.GetFiles(Brand.Current.LocalNetDevicesPath, "*.dvtp*"))
        {
            try
            {
                var metaData = await readFromFileService.Read(templateFile,
                    stream => deviceMetaDataReader.ReadFromZipStreamAsync(stream));
                AddDeviceTemplate(metaData.UniqueId, templateFile);
            }
            catch (Exception)
            {
                logPresenter.AddError(string.Format(Properties.Resources.ComponentMetaDataMissingFileError, Path.GetFileName(templateFile)));
            }
        }
    }

    private void RemoveMacroFromLibrary(Guid macroId, NLibraryGroup macroGroup,
        IShowingMessage showMessageService, ILibraryPresenter libraryPresenter)
    {
        // Looks for the library master whose first ElementMacro carries the macro id. If there is
        // none, InvalidOperationException is thrown; ImportMacros does not catch it, so it fails
        // the whole import.
        var macroMaster = ((LibraryDocumentBase)macroGroup.Document).FindMaster(master =>
            master.Nodes.OfType<ElementMacro>().FirstOrDefault() is { } existMacro &&
            Equals(existMacro.UniqueIdMacro, macroId));

        if (macroMaster == null)
            throw new InvalidOperationException();

        // Declining raises OperationCanceledException, which ImportMacros turns into skipping this
        // macro.
        if (showMessageService.ShowMessage(Properties.Resources.String162, MessageBoxButtons.YesNo,
                OwenSystemImages.Information) != DialogResult.Yes)
            throw new OperationCanceledException();

        var macroUseDocuments = libraryPresenter.FindMacroUsages(macroId).ToList();
        // A macro used by any document is never replaced. The user gets a list of links to those
        // documents, opened through ShowMacroEditorProcessor, and the import of this macro is
        // cancelled.
        if (macroUseDocuments.Any())
        {
            var hyperLinkProcessor = new ShowMacroEditorProcessor(_formView.Presenter, _formView.Window);
            
            showMessageService.ShowMessage(string.Format(Properties.Resources.String669, 
                    $"<br/>{string.Join("<br/>", macroUseDocuments.Select(
                        item => $"<a href='show document {item.UniqueId}'>{item}</a>"))}<br/><br/>"),
                MessageBoxButtons.OK, 
                OwenSystemImages.Information,
                _formView.Window, 
                hyperLinkProcessor);
            
            throw new OperationCanceledException();
        }

        _formView.LibraryPresenter.RemoveMacroFromLibrary(macroGroup, macroMaster);
    }

    /// <summary>
    /// Returns only the macros that were actually stored, leaving out those skipped by the user.
    /// </summary>
    private async Task<IEnumerable<Macro>> ImportMacros(IEnumerable<Macro> macros, ILibraryPresenter libraryPresenter,
        bool overwriteModifiedMacro = true)
    {
        var projectDoc = _formView.GetProjectDocument();
        if (projectDoc == null)
            throw new ArgumentException(Properties.Resources.ProjectNotDefined);

        // ToList makes IsExistMacro run for every macro, with any prompts, before the progress bar
        // appears. IsExistMacro returns false for a new macro, true to replace it, and null to
        // skip it; null entries are dropped here.
        var macroesInfo = macros.Select(
        item => new
        {
            IsExist = IsExistMacro(item, _formView.Presenter, overwriteModifiedMacro), 
            Macro = item
        }).Where(item => item.IsExist != null).ToList();
        
        _libraryPresenter.ShowProgress(macroesInfo.Count);
        var count = 0;
        
        // The handler stays registered until the method returns, which covers every Store call
        // below.
        using var subscribeUsage = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle);
        
        // Task.WhenAll keeps its results in the order of macroesInfo, and each cancelled macro
        // yields null.
        var macroesTaskArray = await Task.WhenAll(
            macroesInfo.Select(async m =>
            {
                _libraryPresenter.ReportProgress(++count);
                
                var macro = m.Macro;
                var libraryExplorer = _formView.LibraryPresenter.LibraryBrowser;
                var macroGroup = _formView.LibraryPresenter.GetMacroGroup();
                
                // The macro group band is made active before any removal or addition touches it.
                if (libraryExplorer.ActiveBand != macroGroup)
                    libraryExplorer.ActiveBand = macroGroup;
                
                if (m.IsExist == true)
                {
                    try
                    {
                        RemoveMacroFromLibrary(macro.UniqueId, macroGroup, _formView.Presenter, libraryPresenter);
                    }
                    catch (OperationCanceledException)
                    {
                        // Операция отменена пользователем.  
                        return null;
                    }
                }
                
                // The macro is stored before it is marked saved and before its element is added to
                // the library.
                await _drawingDocumentRepo.Store(macro);
                
                macro.MarkAsSaved();
                
                var elementMacro = ElementMacro.Create(macro);
                elementMacro.Initialize(null);
                
                DrawingDocument.AddElementToLibrary(macroGroup.Document, elementMacro, elementMacro.Title, projectDoc);
                
                return macro;
            }));
        
        _libraryPresenter.HideProgress();
        // The project is flagged as modified and the program as needing an update, however many
        // macros were imported.
        projectDoc.IsModified = true;
        _formView.SetNeedUpdateProgram();
        
        // Drops the null results left by macros whose replacement was cancelled.
        return macroesTaskArray.Where(item => item != null)!;
    }

    private bool? IsExistMacro(Macro macro, IShowingMessage showMessageService, bool overwriteModifiedMacro = true)
    {
        // Returns false when the id is unknown. Returns null when the same version is already
        // stored, or when overwriting is disabled. Otherwise the user is asked: any answer other
        // than No returns true, so the macro is replaced, and No returns null, so it is skipped.
        if (!_drawingDocumentRepo.ContainsMacro(macro.UniqueId))
            return false;
        
        if (_drawingDocumentRepo.ContainsMacro(macro.UniqueId, macro.IdLastUpdating) || !overwriteModifiedMacro)
            return null;
        
        if (showMessageService.ShowMessage(string.Format(Properties.Resources.String22, macro.DocumentName),
                MessageBoxButtons.YesNo, OwenSystemImages.Information) != DialogResult.No)
        {
            return true;
        }
        
        return null;
    }
}
