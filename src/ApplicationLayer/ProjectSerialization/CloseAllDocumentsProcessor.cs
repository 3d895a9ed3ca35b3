/*
 * First step of the open-project chain. It closes every open document and only then passes the
 * command to the next processor. If the documents are not closed, the open is aborted.
 */
using System.Threading.Tasks;
using Owen.General.Interfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Процессор закрытия всех документов
    /// </summary>
    public sealed class CloseAllDocumentsProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
    {
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;
        private readonly ISerializationView _mainView;

        /// <summary>
        /// Конструктор <see cref="CloseAllDocumentsProcessor"/>.
        /// </summary>
        /// <param name="mainView">Представление главной формы.</param>
        /// <param name="next">Следующий процессор.</param>
        public CloseAllDocumentsProcessor(ISerializationView mainView, IOpenProjectCommandProcessor<OpenProjectCommand> next)
        {
            _next = next;
            _mainView = mainView;
        }

        public async Task<DrawingDocument> Handle(OpenProjectCommand command)
        {
            try
            {
                // A false result means the documents were not all closed. The
                // OperationCanceledException ends the chain, so _next is never reached.
                if (!await _mainView.CloseAllDocuments().WithAggregatedExceptions())
                {
                    throw new System.OperationCanceledException();
                }
            }
            finally
            {
                // Runs in every outcome (closed, refused or thrown), so
                // BeginDiscoveringDevices(null) is called before any exception leaves the method.
                _mainView.Presenter.BeginDiscoveringDevices(null);
            }

            // Only reached after a successful close, so the next processor always starts with no
            // open documents.
            return await _next.Handle(command);
        }
    }
}
