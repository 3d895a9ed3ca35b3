/*
 * Handles the open command only for binary-format projects and forwards any other format to the
 * next processor. For a binary file it loads the persisted sections and lets the main presenter
 * rebuild a DrawingDocument from them. It then checks the saved application version against the
 * running assembly, runs the deserialize commands, initializes and restyles every element, removes
 * duplicate service variables and resets history. The main form is disabled and held in the
 * deserializing state for the whole load and always restored afterwards. Warnings gathered in the
 * static WarningCollector are reported once at the end.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram.Extensions;
using Nevron.Serialization;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.General.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Helper.Correctors;
using ProgramRelayFBD.Properties;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Процессор, открывающий проект старого формата
    /// </summary>
    public sealed class OpenBinaryFormatProjectProcessor : BaseOpenDifferentProjectCommandProcessor, IOpenProjectCommandProcessor<OpenProjectCommand>
    {
        private readonly ISerializationView _mainView;
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;
        private readonly SaveProjectAsBackupService _saveProjectAsBackup;
        private readonly CanOpenProjectService _canOpenProjectService;
        private readonly RemoveSameServiceVariables _removeSameServiceVariables;
        private readonly IDomainEventHandler<OldElementNetReadingDiscoveredEvent> _oldElementNetReadingDiscoveredEventHandler;
        private readonly IInitializeElementService _initializeElement;

        /// <summary>
        /// Конструктор <see cref="OpenBinaryFormatProjectProcessor"/>.
        /// </summary>
        /// <param name="mainView">Представление главной формы.</param>
        /// <param name="next">Следующий процессор.</param>
        /// <param name="copyFileService">Сервис копирования файла.</param>
        /// <param name="oldElementNetReadingDiscoveredEventHandler">Обработчик события обнаружения чтения net.</param>
        /// <param name="initializeElement">Инициализатор элемента.</param>
        /// <exception cref="System.ArgumentNullException">Какой-либо из аргументов не должен быть null</exception>
        public OpenBinaryFormatProjectProcessor(ISerializationView mainView, IDomainEventHandler<OldElementNetReadingDiscoveredEvent> oldElementNetReadingDiscoveredEventHandler,
            IInitializeElementService initializeElement, ICopyFileService copyFileService, IOpenProjectCommandProcessor<OpenProjectCommand> next = null)
        {
            _mainView = mainView ?? throw new System.ArgumentNullException(nameof(mainView));
            // next is optional: when it is null, a command of another format yields a null
            // document instead of being forwarded.
            _next = next;

            _removeSameServiceVariables = new RemoveSameServiceVariables();
            _oldElementNetReadingDiscoveredEventHandler = oldElementNetReadingDiscoveredEventHandler ?? throw new System.ArgumentNullException(nameof(oldElementNetReadingDiscoveredEventHandler));
            _initializeElement = initializeElement;

            _saveProjectAsBackup = new SaveProjectAsBackupService(copyFileService);
            _canOpenProjectService = new CanOpenProjectService();
        }

        /// <inheritdoc />
        public async Task<DrawingDocument> Handle(OpenProjectCommand openCommand)
        {
            if (openCommand.StorageFormat != StorageFormat.Binary)
            {
                return _next != null ? await _next.Handle(openCommand).WithAggregatedExceptions() : null;
            }

            FormPresenter mainPresenter = _mainView.Presenter;
            var manager = new PersistencyManager();
            manager.PersistentDocument = new NPersistentDocument();

            DrawingDocument doc = null;
            // WarningCollector is static, so it is cleared first and only warnings raised while
            // loading this file are reported.
            WarningCollector.Clear();

            mainPresenter.ChangeMainFormState(DeserializingMainFormState.Instance);

            try
            {
                _mainView.Window.Enabled = false;

                openCommand.ProgressPresenter.Text = Resources.String643;
                manager.LoadFromFileWithException(openCommand.FileName, PersistencyFormat.Binary, null, null);

                // During document building the progress maximum is the section count; it is set
                // again to the element count before initialization.
                openCommand.ProgressPresenter.MaxValue = manager.PersistentDocument.Sections.Count;
                doc = (DrawingDocument)mainPresenter.LoadProjectDocument(manager.PersistentDocument.Sections, openCommand.ProgressPresenter);
                
                // An early null return still runs the finally block, which re-enables the window
                // and restores the default state, but no warnings are reported.
                if (doc == null)
                {
                    return null;
                }

                // Files with no stored version skip the check. A malformed version string makes
                // System.Version throw, and the exception leaves through the finally block.
                if (!string.IsNullOrEmpty(doc.VersionApplication))
                {
                    var projectVersion = new System.Version(doc.VersionApplication);
                    System.Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

                    // The backup handler is registered only while CanOpenByVersion runs. A
                    // ProjectWasSavedInLowerVersionOfApplicationEvent raised during that check
                    // saves a copy of the file by version, and disposing the registration detaches
                    // the handler.
                    using (DomainEvents.RegisterHandler<ProjectWasSavedInLowerVersionOfApplicationEvent>(x => _saveProjectAsBackup.SaveByVersion(x.ProjectVersion, openCommand.FileName, openCommand.MessageStreamOut)))
                    {
                        _canOpenProjectService.CanOpenByVersion(projectVersion, currentVersion);
                    }
                }

                doc.Name = Path.GetFileNameWithoutExtension(openCommand.FileName);

                openCommand.ProgressPresenter.Text = Resources.String646;
                // Progress restarts at zero because InitializeElements reads the current Value and
                // adds one per element.
                openCommand.ProgressPresenter.Report(0);
                
                openCommand.SerializationPresenter.ExecuteDeserializeCommands();

                // Materialized once, so the progress count, initialization and restyling all use
                // the same element list.
                var nodes = doc.ActiveLayer.Nodes.OfType<Element>().ToList();
                openCommand.ProgressPresenter.MaxValue = nodes.Count;

                // The old-net-reading handler is active only during initialization and restyling,
                // so only events raised in that phase reach it.
                using (DomainEvents.RegisterHandler<OldElementNetReadingDiscoveredEvent>(_oldElementNetReadingDiscoveredEventHandler.Handle))
                {
                    await InitializeElements(nodes, openCommand.ProgressPresenter, _initializeElement).WithAggregatedExceptions();

                    foreach (Element node in nodes)
                    {
                        // Every element is restyled, refreshed and port-corrected after
                        // initialization, including elements that returned no initialization
                        // tasks.
                        node.ChangeStyleSheet(node.GetStyleName());
                        node.SmartRefresh();
                        VariableLinePortCorrector.Instance.Correct(node);
                    }
                }

                _removeSameServiceVariables.RemoveFromVariableTable(doc.ManagerInfoVariables);

                // A missing history manager throws InvalidOperationException. The reset happens
                // after all loading edits have been made.
                var history = doc.GetServiceOfType(typeof(HistoryManager)) as HistoryManager ?? 
                    throw new System.InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, nameof(HistoryManager)));
                history.Reset();

                doc.SmartRefreshAllViews();
                // Cleared last, after the view refresh, so the opened project starts out
                // unmodified.
                doc.IsModified = false;
            }
            finally
            {
                _mainView.Window.Enabled = true;
                mainPresenter.ChangeMainFormState(DefaultMainFormState.Instance);

                // The update-program service is attached whenever a document was created, even if
                // a later step threw.
                if (doc != null)
                {
                    doc.SetUpdateProgramService(new DefaultUpdateProgramService(_mainView as IUpdateUserProgramService));
                }
            }

            // Warnings are joined with HTML line breaks into one message; nothing is written when
            // the collector is empty.
            string warnings = WarningCollector.Get("<br/>");
            if (!string.IsNullOrEmpty(warnings))
            {
                openCommand.MessageStreamOut.WriteMessage(string.Format(Resources.String513, warnings));
            }

            return doc;
        }
    }
}
