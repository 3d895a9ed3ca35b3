/*
 * Saves any open document according to its kind. Project documents go through the serialization
 * presenter, with their IsNewDocument flag passed along. Macros go through the macro save service.
 * A null document throws ArgumentNullException, and a document of neither kind is left unsaved
 * without an error.
 */
using System;
using System.Threading.Tasks;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class SaveAnyDocumentService : ISaveAnyDocumentService
{
    private readonly ISaveMacroService _saveMacroService;

    public SaveAnyDocumentService(ISaveMacroService saveMacroService)
    {
        _saveMacroService = saveMacroService;
    }

    public async Task Save(IDocument document, ISerializationView mainView, IMessageStreamOut messageStreamOut, ISerializationPresenter serializationPresenter)
    {
        if (document == null)
        {
            throw new ArgumentNullException("document");
        }
        // The project test runs on the document's runtime type through the type specification, and
        // only then is the document cast.
        if (ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType()))
        {
            DrawingDocument drawingDoc = (DrawingDocument)document;
            await serializationPresenter.SaveProject(drawingDoc, drawingDoc.IsNewDocument).WithAggregatedExceptions();
        }
        if (document is Macro macro)
        {
            await _saveMacroService.Save(macro, mainView, messageStreamOut);
        }
    }
}
