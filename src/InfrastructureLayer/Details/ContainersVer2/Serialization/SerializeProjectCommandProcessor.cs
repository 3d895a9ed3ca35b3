/*
 * Saves a project by first passing the command to the next processor in the chain, then saving the
 * other open documents through the command's presenter, and finally writing the project archive
 * with JsonPersistencyManager. Only the Json format is written; any other format throws
 * NotSupportedException after the earlier steps have already run. On success the document is named
 * after the file, marked unmodified, and the window titles are refreshed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.PresentationLayer;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization
{
    /// <summary>
    /// Обработчик команды сохранения проекта в формат данных версии 2.
    /// </summary>
    public sealed class SerializeProjectCommandProcessor : ISaveProjectCommandProcessor
    {
        /// <summary>
        /// Only this dependency is checked for null; the others are used without a check.
        /// </summary>
        private readonly ISaveProjectCommandProcessor _next;
        private readonly DrawingDocumentRepository _drawingDocumentRepo;
        private readonly Form1 _mainView;
        private readonly FunctionRepository _stFunctionRepository;

        public SerializeProjectCommandProcessor(DrawingDocumentRepository drawingDocumentRepo,
            Form1 mainView,
            FunctionRepository stFunctionRepository,
            ISaveProjectCommandProcessor next)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _stFunctionRepository = stFunctionRepository;
            _drawingDocumentRepo = drawingDocumentRepo;
            _mainView = mainView;
        }

        /// <summary> Выполнить сохранение проекта в файл. </summary>
        /// <param name="command"> Команда сохранения проекта. </param>
        public async Task Handle(SaveProjectCommand command)
        {
            using WaitCursor _ = new WaitCursor(_mainView);
            // The next processor runs first, so its effects stay in place even when a later step
            // here fails.
            await _next.Handle(command).WithAggregatedExceptions();
            await command.SerializationPresenter
                .SaveAllDocumentsButProject(command.MessageStreamOut).WithAggregatedExceptions();
            if (command.Format == StorageFormat.Json)
            {
                // The visualization module is read from the main view on each save rather than
                // kept in a field.
                var persistencyManager = new JsonPersistencyManager(_drawingDocumentRepo,
                    _mainView.Presenter.VisualizationModule,
                    _stFunctionRepository);
                await persistencyManager.StoreToFile(command.Project.FileName).WithAggregatedExceptions();
            }
            else
            {
                throw new NotSupportedException();
            }

            // For example C:\Work\Plant.prj names the document Plant; if any earlier step throws,
            // these lines are skipped and the document stays marked modified.
            command.Project.Document.Name = Path.GetFileNameWithoutExtension(command.Project.FileName);
            command.Project.Document.IsModified = false;
            _mainView.Presenter.UpdateTitleDocument(command.Project.Document);
            _mainView.UpdateTitleForm();
        }
    }
}
