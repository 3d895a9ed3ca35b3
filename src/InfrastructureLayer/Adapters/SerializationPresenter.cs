/*
 * Routes opening, saving, importing and exporting of documents between the view and the
 * application-layer services. The constructor builds one macro save service, which the macro save
 * methods use directly and which SaveAnyDocumentService wraps for general documents. Each save
 * method registers the macro-template-stored handler for that save only. Opening a project
 * subscribes to device-extension events while the open command runs. Deserialization commands are
 * queued through AddDeserializationCommand, run by ExecuteDeserializeCommands, and dropped when
 * the view reports that all documents are closed.
 */
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.Helper.Correctors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class SerializationPresenter : MVP.BasePresenter<ISerializationView>, IDocumentSerializer, ISerializationPresenter
    {
        //---------------------------------------------------------

        internal SerializationPresenter(ISerializationView view,
        IInitializeElementService initializeElementService,
        Owen.ExternalInterfaces.Interfaces.IMessageStreamOut messageStreamOut,
        IOpenProjectCommandProcessor<OpenProjectCommand> openCommandProcessor,
        IDeviceExtensionTargetRepository deviceExtensionTargetRepo,
        IDrawingDocumentRepository drawingDocumentRepo,
        ISaveProjectCommandProcessor saveProjectCommandProcessor,
        ISuspendViewSelectionService suspendNViewSelection,
        IShowSaveFileDialog showSaveFileDialog) : base(view)
        {
            _initializeElementService = initializeElementService ?? throw new ArgumentNullException(nameof(initializeElementService));
            _deserializationCommands = new List<Owen.ExternalInterfaces.ICommand>();
            // Clearing the queue here means that after all documents close,
            // ExecuteDeserializeCommands has nothing left to run until new commands are added.
            view.ClosedAllDocuments += (a, b) => _deserializationCommands.Clear();

            _messageStreamOut = messageStreamOut;
            _openCommandProcessor = openCommandProcessor;
            _deviceExtensionTargetRepo = deviceExtensionTargetRepo;
            _saveProjectCommandProcessor = saveProjectCommandProcessor ?? throw new ArgumentNullException(nameof(saveProjectCommandProcessor));
            _showSaveFileDialog = showSaveFileDialog;
             
            _macroTemplateStoredEventHandler = new MacroTemplateStoredEventHandler(view.LibraryPresenter, drawingDocumentRepo);

            _saveMacroService = new SaveMacroService(drawingDocumentRepo,
            initializeElementService, suspendNViewSelection);
            // The same _saveMacroService instance is wrapped here, so macros saved through
            // SaveDocumentAsync follow the same path as those saved through SaveMacroAsync.
            _saveAnyDocumentService = new SaveAnyDocumentService(_saveMacroService);
            _determineStorageFormat = new DetermineStorageFormat();
        }

        //---------------------------------------------------------

        private readonly IInitializeElementService _initializeElementService;

        public void AddDeserializationCommand(Owen.ExternalInterfaces.ICommand command)
            => _deserializationCommands.Add(command);

        /// <summary>
        /// Commands run in the order they were added, and this method does not clear the list, so a
        /// second call runs all of them again. An exception from one command stops the loop, and
        /// the commands after it do not run.
        /// </summary>
        public void ExecuteDeserializeCommands()
        {
            foreach (var item in _deserializationCommands)
            {
                item.Execute();
            }
        }
        //---------------------------------------------------------
        private readonly List<Owen.ExternalInterfaces.ICommand> _deserializationCommands;

        //---------------------------------------------------------

        private readonly ISaveAnyDocumentService _saveAnyDocumentService;

        private readonly Owen.ExternalInterfaces.Interfaces.IMessageStreamOut _messageStreamOut;
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _openCommandProcessor;
        private readonly IDeviceExtensionTargetRepository _deviceExtensionTargetRepo;
        private readonly IDomainEventAsyncHandler<MacroTemplateStoredEvent> _macroTemplateStoredEventHandler;
        private readonly ISaveProjectCommandProcessor _saveProjectCommandProcessor;
        private readonly IShowSaveFileDialog _showSaveFileDialog;
        private readonly ISaveMacroService _saveMacroService;
        private readonly DetermineStorageFormat _determineStorageFormat;

        /// <summary>
        /// The import delegates entirely to importMacroFromFile, passing
        /// importMacroToProject.ImportMacroFromFile so that the file service hands the loaded macro
        /// on to the project.
        /// </summary>
        public Task ImportMacro(IImportMacroFromFileService importMacroFromFile, ApplicationLayer.Interfaces.IImportMacroToProjectService importMacroToProject) => importMacroFromFile.Import(importMacroToProject.ImportMacroFromFile);

        public void ExportMacroToFile(Macro macro, IExportMacroProcessor<ExportMacroCommand> processor)
        {
            // The dialog filter limits the choice to *.tple files, and the returned name goes
            // unchanged into the export command.
            var fileName = _showSaveFileDialog.Show(Properties.Resources.String18, Properties.Resources.String17 + " (*.tple)|*.tple", Filter.Unknown, _view.Window);
            processor.Handle(new ExportMacroCommand(macro, fileName));
        }

        public async Task<IDocument> OpenFileProjectAsync(string fileProject, IMessageAdapter errorStreamOut)
        {
            var deployExtensionModuleTarget = new DeployExtensionModuleTargetService(_deviceExtensionTargetRepo);

            // Union joins both registrations into one disposable. The using block ends only after
            // the awaited open finishes, so device events raised while loading are handled and
            // later ones are not.
            using (var devicesEventHandling = DomainEvents.RegisterHandler<DeviceExtensionModelsAddedToProjectEvent>(ev => deployExtensionModuleTarget.DeployByDeviceExtensionModels(ev.DeviceExtensionModels))
                .Union(DomainEvents.RegisterHandler<DeviceTargetWasDeployedEvent>(_view.Presenter.Handle)))
            {
                StorageFormat fileExtension;

                try
                {
                    fileExtension = _determineStorageFormat.DetermineByProjectFileName(fileProject);
                }
                catch (NotSupportedException ex)
                {
                    // An unsupported file format is reported to the user only when the stream is
                    // in prompt mode. The exception is rethrown in both cases.
                    if (errorStreamOut.IsPrompt)
                        errorStreamOut.WriteMessage(ex.Message);

                    throw;
                }

                // This presenter is passed into the command so the open processor can call back
                // into it as the document serializer.
                return await _openCommandProcessor.Handle(new OpenProjectCommand(fileExtension, fileProject, errorStreamOut, _view.Presenter, this));
            }
        }

        internal Task<NUIDocument> OpenMacroAsync(Guid macroUId, IUpdateUserProgramService updateService, ApplicationLayer.Interfaces.IImportMacroToProjectService importService)
        {
            // default(Guid) is Guid.Empty, and an empty id is rejected before any macro is
            // created.
            if (macroUId == default) throw new ArgumentNullException(nameof(macroUId));
            // The continuation runs on the caller's synchronization context, the UI thread when
            // called from the UI, because it shows a form and adds a tab. If creation faulted,
            // t.Result throws and the returned task faults.
            return _initializeElementService.CreateMacroInstanceWithChildren(macroUId)
                .ContinueWith(t =>
                {
                    var macro = t.Result;
                    
                    macro.ServiceManager.AddService(new DocumentPasteService(CanSupportVariableValidator.GetVariableValidatorsForMacro(macro.DeviceDescription),
                        VariableToProjectAdapter.GetVariableAdaptersForMacro(), importService));
                    if (!string.IsNullOrEmpty(macro.Password))
                    {
                        // The dialog result is a nullable bool. True continues, false (wrong
                        // password) throws InvalidOperationException, and null (cancelled) throws
                        // OperationCanceledException. In both failing cases no tab is added.
                        var result = ChangeValueForm
                            .ShowVerifyPassword(Program.MainForm, macro.Password);

                        if (result == false)
                            throw new InvalidOperationException(Properties.Resources.String358);
                        if (result == null)
                            throw new OperationCanceledException();
                    }
                    var doc = _view.Presenter.AddTabOfMacroDocument(macro, macro.Title, isNewDocument: false);
                    // The view stops listening for modifications while the elements are corrected,
                    // restyled and deselected below, and starts again once identifiers are filled.
                    _view.DetachFromModifiedEvent(macro);
                    foreach (Element item in macro.ActiveLayer.Children(Element.FilterOfElement))
                    {
                        VariableLinePortCorrector.Instance.Correct(item);
                        item.ChangeStyleSheet(item.GetStyleName());
                        item.Deselect(false);
                    }
                    // The keys are copied into an array first, so FillingIdentificators receives a
                    // snapshot instead of the live key collection.
                    string[] keys = new string[macro.ListTypesWithIdentificator.Keys.Count];
                    macro.ListTypesWithIdentificator.Keys.CopyTo(keys, 0);
                    macro.FillingIdentificators(keys);
                    _view.AttachToModifiedEvent(macro);
                    var history = (HistoryManager)macro.GetServiceOfType(typeof(HistoryManager));
                    if (history is null)
                         throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, nameof(HistoryManager)));
                    // The history is reset so the loading adjustments above cannot be undone. A
                    // macro without a HistoryManager service fails here instead.
                    history.Reset();
    
                    // Подавление установки IsModified.
                    macro.IsModified = false;
                                 
                    _view.Presenter.UpdateTitleDocument(macro);
                    macro.SetUpdateProgramService(new DefaultUpdateProgramService(updateService));
                    return doc;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// A completed task comes back at once when there is no view, the document is unmodified or
        /// it cannot be serialized. A modified document in a drawing view with the simulator
        /// running throws instead of saving.
        /// </summary>
        internal Task CheckIsModifiedAndSave(bool canceled, IDocumentContainer view)
        {
            if (view is null)
                return Task.FromResult(true);
                    
            var doc = view.Document;
            if (!doc.IsModified || !CanSerialize(doc))
                return Task.FromResult(true);

            if (view is IDrawingView dView && dView.IsEnabledSimulator)
                throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.String201);
                    
            return SaveDocumentAsync(doc);
        }
       
        internal bool CanSerialize(IDocument document)
        {
            if (document is null)
                throw new ArgumentNullException(nameof(document));

            // Only documents whose type matches the project specification, and macros, are
            // serializable.
            return ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType())
                || document is Macro;
        }

        public async Task SaveDocumentAsync(IDocument document)
        {
            // `using var` keeps the handler registered until the awaited save completes and the
            // method returns.
            using var subscriber = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle);
            await _saveAnyDocumentService.Save(document, _view, _messageStreamOut, this).WithAggregatedExceptions();
        }

        public async Task SaveProject(DrawingDocument project, bool saveAs)
        {
            // Only an OpenedOrCreatedProject can be saved. With saveAs false, the format comes
            // from the current file name, which throws NotSupportedException for an unknown
            // extension.
            if (_view.Project is not OpenedOrCreatedProject openedOrCreatedProject)
                throw new InvalidOperationException();

            var command = saveAs ? SaveProjectCommand.AsNewProject((OpenedOrCreatedProject)_view.Project,
                _messageStreamOut, this)
                : SaveProjectCommand.FromFormat(_determineStorageFormat.DetermineByProjectFileName(openedOrCreatedProject.FileName), openedOrCreatedProject, _messageStreamOut, this);

            using var subscriber = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle);
            await _saveProjectCommandProcessor.Handle(command).WithAggregatedExceptions();
        }

        public async Task SaveMacroAsync(Macro macro)
        {
            using var subscriber = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle);
            await _saveMacroService.Save(macro, _view, _messageStreamOut).WithAggregatedExceptions();
        }

        internal async Task SaveMacroAs(System.Windows.Forms.IWin32Window owner, IMainPresenter mainPresenter, IEnterNewMacroNameService enterNewMacroName)
        {
            // The macro comes from the active document and not from a parameter, so it throws when
            // the active document is not a macro.
            Macro macro = _view.GetActiveDocument<Macro>();

            if (macro is null)
                throw new ArgumentNullException(nameof(macro));

            var newName = enterNewMacroName.Enter(owner);
            // A null name means the user cancelled entry, so nothing is saved.
            if (newName is null)
                return;

            using var subscriber = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(_macroTemplateStoredEventHandler.Handle);
            try
            {
                await _saveMacroService.SaveAs(macro, newName, mainPresenter);
            }
            catch (SerializationException ex)
            {
                // Only SerializationException is shown in a message box and swallowed. Any other
                // exception propagates to the caller.
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, buttons: MessageBoxButtons.OK, icon: Owen.ExternalInterfaces.OwenSystemImages.Error);
            }
        }

        public async Task SaveAllDocumentsButProject(Owen.ExternalInterfaces.Interfaces.IMessageStreamOut messageStreamOut)
        {
            // ToList calls Save for every modified macro before any task is awaited, so all saves
            // start first. The loop then awaits them in order, and the first failure stops the
            // awaiting.
            var lstTasks = GetModifiedDocumentsButProject(_view).OfType<Macro>()
                .Select(item => new { Task = _saveMacroService.Save(item, _view, messageStreamOut), Document = item }).ToList();
            try
            {
                foreach (var item in lstTasks)
                {
                    await item.Task;
                }
            }
            finally
            {
                // IsCompleted is also true for faulted or cancelled tasks. So the user program and
                // the macros tab are refreshed whenever at least one save has ended, even if it
                // failed.
                if (lstTasks.Where(item => item.Document != null).Any(item => item.Task.IsCompleted))
                {
                    _view.Presenter.UpdateUserProgram();
                    _view.LibraryPresenter.UpdateMacrosTab();
                }
            }
            

        }

        private static IEnumerable<IDocument> GetModifiedDocumentsButProject(ISerializationView mainView)
        {
            // The open documents are walked in reverse, each panel is expanded to all its views,
            // and Distinct keeps a document shown in several views only once. Modified documents
            // of non-project types are returned.
            return mainView.GetAllOpenDocuments().Reverse().Select(item => item.Client)
                .OfType<IViewPanel>()
                .SelectMany(item => item.GetAllViews())
                .Select(item => item.Document)
                .Distinct()
                .Where(item => item.IsModified && !ProjectDocumentTypeSpecification.Instance.IsSatisfied(item.GetType()));
        }
    }
}
