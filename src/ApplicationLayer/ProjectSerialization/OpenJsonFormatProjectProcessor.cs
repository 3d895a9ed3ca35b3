/*
 * Opens a project stored in the JSON container format. It deploys the target device from the
 * stored device value, loads the drawing document and every macro from the repository, then runs
 * the deserialize commands, initializes the elements and registers the macros with the library.
 * Progress goes through the command's progress presenter in two phases: first sized to the macro
 * count while loading, then reset and sized to the element count during initialization. The main
 * window stays disabled and in the deserializing state for the whole run, and a finally block
 * restores it even when loading fails. Warnings gathered during the run are shown once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class OpenJsonFormatProjectProcessor : BaseOpenDifferentProjectCommandProcessor, IOpenProjectCommandProcessor<OpenProjectCommandVer2>
{
    private readonly CanOpenProjectService _canOpenProjectService;

    private readonly ISerializationView _mainView;

    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    private readonly Device _device;

    private readonly ILibraryPresenter _libraryPresenter;

    private readonly IInitializeElementService _initializeElement;

    private readonly DeployMainDeviceTargetService _deployMainDeviceTargetService;

    public OpenJsonFormatProjectProcessor(ISerializationView mainView, IDrawingDocumentRepository drawingDocumentRepo, Device device, ILibraryPresenter libraryPresenter, IInitializeElementService initializeElement, DeployMainDeviceTargetService deployMainDeviceTargetService)
    {
        _mainView = mainView;
        _drawingDocumentRepo = drawingDocumentRepo ?? throw new ArgumentNullException("drawingDocumentRepo");
        _device = device;
        _libraryPresenter = libraryPresenter;
        _initializeElement = initializeElement;
        _deployMainDeviceTargetService = deployMainDeviceTargetService;
        _canOpenProjectService = new CanOpenProjectService();
    }

    public async Task<DrawingDocument> Handle(OpenProjectCommandVer2 openCommand)
    {
        FormPresenter mainPresenter = _mainView.Presenter;
        DrawingDocument doc = null;
        // Warnings are cleared first so that the message at the end reports only what this open
        // produced.
        WarningCollector.Clear();
        mainPresenter.ChangeMainFormState(DeserializingMainFormState.Instance);
        try
        {
            List<Macro> loadedMacros = new List<Macro>();
            ((Control)_mainView.Window).Enabled = false;
            // Each macro yielded by LoadAllMacros below advances the bar by one, so its maximum is
            // the macro count.
            openCommand.ProgressPresenter.MaxValue = _drawingDocumentRepo.GetMacroCount();
            try
            {
                openCommand.ProgressPresenter.Text = Resources.String643;
                string projectDescription = _drawingDocumentRepo.LoadProjectDocumentDevValue();
                // The target device is deployed from the stored device value before the document
                // itself is loaded with _device.
                _deployMainDeviceTargetService.DeployByDevValue(projectDescription);
                // Marquee style is used while the document loads, because that step has no
                // countable progress; it is switched off before the counted macro loop.
                openCommand.ProgressPresenter.IsMarqueStyle = true;
                doc = await _drawingDocumentRepo.LoadProjectDocument(openCommand.DynamicInOutProxy, _device);
                openCommand.ProgressPresenter.IsMarqueStyle = false;
                // Macros are only collected here. They reach the library after element
                // initialization, so a failure earlier in the open adds none of them.
                await foreach (Macro macro in _drawingDocumentRepo.LoadAllMacros())
                {
                    ((IProgress<int>)openCommand.ProgressPresenter).Report(openCommand.ProgressPresenter.Value + 1);
                    loadedMacros.Add(macro);
                }
            }
            catch (Exception)
            {
                // On any load failure the repository is cleared and the same exception is
                // rethrown; the finally block below still re-enables the window.
                _drawingDocumentRepo.Clear();
                throw;
            }
            mainPresenter.AddDocumentToSchemeCollection(doc);
            // The check runs only when the document records the editor version it was saved with.
            // A malformed version string makes the Version constructor throw.
            if (!string.IsNullOrEmpty(doc.VersionApplication))
            {
                Version editorVersion = new Version(doc.VersionApplication);
                Version applicationVersion = Assembly.GetExecutingAssembly().GetName().Version;
                _canOpenProjectService.CanOpenByVersion(editorVersion, applicationVersion);
            }
            // The document takes the file's base name, e.g. "C:\Projects\Pump.owx" gives "Pump".
            doc.Name = System.IO.Path.GetFileNameWithoutExtension(openCommand.FileName);
            openCommand.ProgressPresenter.Text = Resources.String646;
            ((IProgress<int>)openCommand.ProgressPresenter).Report(0);
            openCommand.SerializationPresenter.ExecuteDeserializeCommands();
            // Only Element nodes of the active layer are initialized; other node types are
            // skipped.
            List<Element> elementForInit = doc.ActiveLayer.Nodes.OfType<Element>().ToList();
            openCommand.ProgressPresenter.MaxValue = elementForInit.Count;
            await InitializeElements(elementForInit, openCommand.ProgressPresenter, _initializeElement).WithAggregatedExceptions();
            foreach (Macro loadedMacro in loadedMacros)
            {
                _libraryPresenter.AddMacroInstance(loadedMacro);
            }
            ((HistoryManager)doc.GetServiceOfType(typeof(HistoryManager)) ?? throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, "HistoryManager"))).Reset();
            doc.SmartRefreshAllViews();
            // IsModified is cleared last, after the refresh, so the freshly opened document counts
            // as unmodified.
            doc.IsModified = false;
        }
        finally
        {
            ((Control)_mainView.Window).Enabled = true;
            mainPresenter.ChangeMainFormState(DefaultMainFormState.Instance);
            // doc is null when loading failed before LoadProjectDocument returned, hence the
            // null-conditional call.
            doc?.SetUpdateProgramService(new DefaultUpdateProgramService(_mainView as IUpdateUserProgramService));
        }
        // Warnings are joined with "<br/>" and shown only when at least one was collected; this
        // point is reached only when no exception escaped.
        string warningsStr = WarningCollector.Get("<br/>");
        if (!string.IsNullOrEmpty(warningsStr))
        {
            openCommand.MessageStreamOut.WriteMessage(string.Format(Resources.String513, warningsStr));
        }
        return doc;
    }
}
