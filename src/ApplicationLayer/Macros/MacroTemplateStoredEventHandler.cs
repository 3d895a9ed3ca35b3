/*
 * Reacts to a stored macro template by reading the saved macro back from the repository by the
 * event's id. It then hands that macro to the library presenter. The load is awaited before the
 * presenter is called, so the library receives the stored instance rather than the one the event
 * came from.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public sealed class MacroTemplateStoredEventHandler : IDomainEventAsyncHandler<MacroTemplateStoredEvent>
    {
        private readonly ILibraryPresenter _libraryPresenter;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public MacroTemplateStoredEventHandler(ILibraryPresenter libraryPresenter,
            IDrawingDocumentRepository drawingDocumentRepo)
        {
            _libraryPresenter = libraryPresenter;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        public async Task Handle(MacroTemplateStoredEvent ev)
        {
            var newMacro = await _drawingDocumentRepo.LoadMacroByUniqueId(ev.MacroUId);
            _libraryPresenter.AddMacroInstance(newMacro);
        }
    }
}
