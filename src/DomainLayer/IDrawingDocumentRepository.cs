/*
 * Persists drawing documents and macros. It stores a document, or a project filtered by element
 * and variable specifications, and loads the project document with or without variable references.
 * Macros can be loaded, counted, checked, removed or cleared.
 */
using ProgramRelayFBD.ApplicationLayer;
using Nevron.Diagram;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer;

public interface IDrawingDocumentRepository
{
    Task Store(DrawingDocument drawingDocument);
    void StoreProject(DrawingDocument drawingDocument, ISpecification<INDiagramElement> elementSpecification,
        ISpecification<BaseVariableInfo> variableSpecification);

    Task<DrawingDocument> LoadProjectDocument(IDynamicInOutProxy dynamicInOutProxy, Device device);


    Task<DrawingDocument>
        LoadProjectDocumentWithoutVariableReferences(IDynamicInOutProxy dynamicInOutProxy, Device device);


    Task<ProgramRelayFBD.Macroes.Macro> LoadMacroByUniqueId(Guid macroUId);
    /// <summary>
    /// Macros arrive as an async stream, so callers enumerate them with await foreach.
    /// </summary>
    IAsyncEnumerable<ProgramRelayFBD.Macroes.Macro> LoadAllMacros();
    bool ContainsMacro(Guid macroUId);
    bool ContainsMacro(Guid macroUId, Guid lastUpdatingId);
    void Clear();
    int GetMacroCount();
    bool RemoveByUniqueId(Guid uniqueId);
    string LoadProjectDocumentDevValue();
}
