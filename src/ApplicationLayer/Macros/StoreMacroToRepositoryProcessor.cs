/*
 * Saves a macro taken from an export-to-stream command into the drawing-document repository,
 * nested macros included. Only the command's macro is used here.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public sealed class StoreMacroToRepositoryProcessor : IExportMacroProcessor<ExportMacroToStreamCommand>
    {
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public StoreMacroToRepositoryProcessor(IDrawingDocumentRepository drawingDocumentRepo) =>
            _drawingDocumentRepo = drawingDocumentRepo;

        /// <summary>
        /// Synchronizes the macro's inputs and outputs before any store. Each internal macro is
        /// stored before the containing macro. A RecursionInfiniteException from any store is not
        /// rethrown here; it is passed on to CheckMacroRecursion, and stores already finished stay
        /// in place.
        /// </summary>
        public async Task Handle(ExportMacroToStreamCommand command)
        {
            command.Macro.SynchronizeInputOutput();
            try
            {
                foreach (var internalMacro in command.Macro.GetInternalMacroes())
                {
                    await _drawingDocumentRepo.Store(internalMacro);
                }

                await _drawingDocumentRepo.Store(command.Macro);
            }
            catch (RecursionInfiniteException)
            {
                command.Macro.CheckMacroRecursion();
            }
        }
    }
}
