/*
 * Link in the save-command chain. For the Json format it stores the project's document in the
 * repository and marks it saved. It then passes the command to the next processor, if one was
 * given, whatever the format.
 */
using System;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class SaveJsonFormatProjectProcessor : ISaveProjectCommandProcessor
{
    private readonly ISaveProjectCommandProcessor _next;

    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    public SaveJsonFormatProjectProcessor(IDrawingDocumentRepository drawingDocumentRepo, ISaveProjectCommandProcessor next = null)
    {
        _next = next;
        _drawingDocumentRepo = drawingDocumentRepo;
    }

    public async Task Handle(SaveProjectCommand command)
    {
        if (command.Format == StorageFormat.Json)
        {
            await _drawingDocumentRepo.Store(command.Project.Document);
            // The document is marked saved only after Store completes; a failing Store leaves it
            // marked unsaved.
            command.Project.Document.MarkAsSaved();
        }
        // The next processor is optional; without one the chain ends here.
        if (_next != null)
        {
            await _next.Handle(command).WithAggregatedExceptions();
        }
    }
}
