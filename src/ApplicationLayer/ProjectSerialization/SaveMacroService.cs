/*
 * Saves a macro document and then refreshes every placed instance of that macro so they show the
 * saved content. Save passes the work to the suspend-view-selection service and reports any
 * failure as a text message instead of throwing. SerializeMacro skips unmodified macros and, after
 * a successful save, updates the document title on the calling thread. SerializeMacroAsync stores
 * the macro, rebuilds each matching macro element in the project and in opened macros,
 * re-initializes their top-level elements' properties, and flags the project as modified. SaveAs
 * renames and stores a macro without that refresh.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public sealed class SaveMacroService : ISaveMacroService
    {
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;
        private readonly IInitializeElementService _initializeElement;
        private readonly ISuspendViewSelectionService _suspendNViewSelection;

        public SaveMacroService(IDrawingDocumentRepository drawingDocumentRepo,
                                IInitializeElementService initializeElement,
                                ISuspendViewSelectionService suspendNViewSelection)
        {
            _drawingDocumentRepo = drawingDocumentRepo;
            _initializeElement = initializeElement;
            _suspendNViewSelection = suspendNViewSelection;
        }

        public async Task Save(Macro macro, ISerializationView mainView, IMessageStreamOut messageStreamOut)
        {
            await _suspendNViewSelection.SuspendAndResume(macro, async () =>
            {
                try
                {
                    // Exceptions are gathered into an AggregateException so the catch below sees
                    // every failure, including ones from the concurrent reloads.
                    await SerializeMacro(macro, mainView).WithAggregatedExceptions();
                }
                catch (AggregateException ex)
                {
                    // Only the innermost exception's message is shown to the user; the other
                    // aggregated errors are not reported.
                    var text = ex.Flatten()
                                 .GetBaseException()
                                 .Message;
                    messageStreamOut.WriteMessage(text);
                }
            })
            .WithAggregatedExceptions();
        }

        public async Task SaveAs(Macro macro, string newName, IMainPresenter mainPresenter)
        {
            // Runs before InitializeAsNew, so the stored copy carries the current inputs and
            // outputs under the new name. Unlike Save, this path does not reload placed instances
            // or change the project's modified flag.
            macro.SynchronizeInputOutput();
            macro.InitializeAsNew(newName);
            mainPresenter.UpdateTitleDocument(macro);
            await _drawingDocumentRepo.Store(macro);
            macro.MarkAsSaved();
        }

        private static async Task LoadAndReplaceMacroDocumentAsync(ElementMacro elementMacro,
                                                        Guid macroUId,
                                                        IInitializeElementService initializeElement)
        {
            // Builds a fresh macro document, with its children, from the stored macro with this
            // id, then swaps it into the element.
            var newMacroDocument = await initializeElement.CreateMacroInstanceWithChildren(macroUId, elementMacro);
            elementMacro.ReplaceMacroDocument(newMacroDocument);
        }

        private Task SerializeMacro(NDrawingDocument document, ISerializationView mainView)
        {
            // A direct cast, so a document that is not a Macro throws InvalidCastException.
            var doc = (Macro)document;
            if (!doc.IsModified)
            {
                // Unmodified macros are not stored; an already-finished task is returned, so the
                // title is not updated either.
                return new TaskCompletionSource<bool>()
                       .GetCompletedTask(false);
            }
            // The scheduler is captured here, before any await, so the title update below runs on
            // the calling UI thread.
            var uiSyncContext = TaskScheduler.FromCurrentSynchronizationContext();
            var result = SerializeMacroAsync(doc, mainView);
            // The continuation runs only if the save finished without error or cancellation. The
            // caller gets the save task itself, not this continuation, so awaiting it does not
            // wait for the title update.
            result.ContinueWith(_ =>
                mainView
                .Presenter
                .UpdateTitleDocument(doc),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                uiSyncContext);
            return result;
        }

        private async Task SerializeMacroAsync(Macro doc, ISerializationView mainView)
        {
            // Checked before anything is written, so a recursive macro is never stored.
            doc.CheckMacroRecursion();

            using (new WaitCursor((Control)mainView.Window))
            {
                await _drawingDocumentRepo.Store(doc);
                doc.MarkAsSaved();

                var openedMacroes = mainView.Presenter
                                            .FindAmongOpenedDocuments(docum => docum is Macro)
                                            .OfType<Macro>()
                                            .ToList();
                var projectDocument = mainView.GetProjectDocument();
                // Collects macro elements from the project's active layer and from every opened
                // macro, each together with its nested child macro elements. It keeps only those
                // that refer to this macro's id and already hold a Macro document. For example, if
                // the macro is placed twice in the project, two elements are kept.
                var elementMacros = projectDocument.ActiveLayer.Nodes.Concat(
                                               openedMacroes.SelectMany(m => m.ActiveLayer.Nodes))
                                                          .OfType<ElementMacro>()
                                                          .SelectMany(item => Enumerable.Repeat(item, 1).Concat(item.GetChildElementMacros()))
                                                          .Where(item => Equals(item.UniqueIdMacro, doc.UniqueId) &&
                                                                         item.MacroDocument is Macro)
                                                          .ToList();
                // Reloads start together here; ToList starts all of them before the await.
                var reloadChildren = elementMacros.Select(item => LoadAndReplaceMacroDocumentAsync(item,
                                                                                        doc.UniqueId,
                                                                                        _initializeElement))
                                                                  .ToList();

                if (reloadChildren.Count > 0)
                {
                    await Task.Factory
                              .WhenAll(reloadChildren.ToArray())
                              .WithAggregatedExceptions();
                }
                // Each kept element is mapped to its topmost parent, or to itself if it has none.
                // Distinct ensures a shared root is re-initialized only once, even when it holds
                // several reloaded instances.
                foreach (var item in elementMacros.Select(item => item.GetParentElementsToRoot()
                                                                      .LastOrDefault() ?? item).Distinct())
                {
                    item.InitializePropertyItemValues();
                }
                // The project changed because its embedded macro instances were replaced, while
                // the macro itself is now saved.
                projectDocument.IsModified = true;
                doc.IsModified = false;
            }
        }
    }
}
