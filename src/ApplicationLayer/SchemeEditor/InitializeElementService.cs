/*
 * Loads macros from the drawing-document repository and finishes initializing elements after
 * deserialization. A macro element initializes itself through this service and returns its tasks.
 * Other elements are initialized directly and contribute no tasks. Loading a macro sets the owner
 * as Parent of each element on its active layer and initializes them. A macro that contains an
 * instance of itself gets a RecursiveMacro placeholder instead of being loaded again.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using System;
using Nevron.Diagram;
using Macroes;
using DomainLayer;
using DomainLayer.Macroes;
using DomainLayer.SchemeModels.Elements;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Owen.General;
using DomainLayer.Helper;
using ElementMacro = ProgramRelayFBD.Macroes.ElementMacro;

public sealed class InitializeElementService : IInitializeElementService
{
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    public InitializeElementService(IDrawingDocumentRepository drawingDocumentRepo)
    {
        _drawingDocumentRepo = drawingDocumentRepo;
    }

    public Task<Macro> CreateMacroInstanceWithChildren(Guid macroUId, Element owner = null)
    {
        return LoadMacroesAsync(macroUId, owner);
    }

    public IEnumerable<Task> InitializeDeserializedElement(Element element)
    {
        switch (element)
        {
            case ElementMacro macroElement:
                // Passing this lets nested macros load through the same service and repository.
                return macroElement.InitializeAfterDeserialization(this);

            default:
                element.InitializeAfterDeserializedAsync();
                break;
        }
        return Enumerable.Empty<Task>();
    }

    public bool ExistMacro(Guid macroUId)
    {
        return _drawingDocumentRepo.ContainsMacro(macroUId);
    }

    private async Task<Macro> LoadMacroesAsync(Guid macroUId, Element ownerElement)
    {
        // A macro missing from the repository throws MacroNotFoundException.
        var macro = await _drawingDocumentRepo.LoadMacroByUniqueId(macroUId) ?? throw new MacroNotFoundException();
        var tasks = InitializeDocumentElements(macro, ownerElement).ToArray();
        if (tasks.Length != 0)
        {
            try
            {
                // Failures surfacing as AggregateException are flattened, and the base inner
                // exception's message is recorded as a warning. The macro is still returned.
                await Task.Factory.WhenAll(tasks);
            }
            catch (AggregateException e)
            {
                WarningCollector.Add(e.Flatten().GetBaseInnerException().Message);
            }
        }

        return macro;
    }

    private IEnumerable<Task> InitializeDocumentElements(NDrawingDocument macro, Element parentMacro)
    {
        var tasks = new List<Task>();
        foreach (var element in macro.ActiveLayer.Nodes.OfType<Element>())
        {
            // Parent is assigned first so GetRootElement can walk up through the owner.
            element.Parent = parentMacro;
            // For example, if macro A holds an instance of A and the root element is also A, the
            // ids match. The placeholder stops endless recursive loading.
            if (element is not ElementMacro macroElement || element.GetRootElement() is not ElementMacro parentMacroElement || !parentMacroElement.UniqueIdMacro.Equals(macroElement.UniqueIdMacro))
            {
                tasks.AddRange(InitializeDeserializedElement(element));
                continue;
            }
            macroElement.MacroDocument = RecursiveMacro.Instance;
        }

        return tasks;
    }
}
