/*
 * Pastes copied diagram elements, connectors, comments and their variables from a source project
 * or macro document into a target document, returning any error messages without duplicates. Paste
 * loads the source document and picks out the copied nodes. It gives connectors and comments new
 * ids and clones the elements, recording old-to-new ids in one shared table. It then imports
 * macros and adds the variables the target lacks. Finally PasteToDrawingView inserts everything
 * and rewires links and connections by translating old ids through that table. The whole paste
 * runs inside one history transaction, with the drawing edit in its own document transaction
 * nested within it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using Owen.General;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    /// <summary>
    /// Implements the paste service; its service-lifecycle members are fixed values or no-ops, so
    /// pasting goes only through Paste.
    /// </summary>
    internal sealed class DocumentPasteService : IPasteService
    {
        /// <summary>
        /// Every validator must accept a variable before it is pasted; see CanAddVariable.
        /// </summary>
        private readonly List<CanSupportVariableValidator> _variablesValidators =
            new List<CanSupportVariableValidator>();

        /// <summary>
        /// Adapters run in list order, each receiving the previous adapter's output; see
        /// AdaptVariable.
        /// </summary>
        private readonly List<VariableToProjectAdapter> _variableAdapters =
            new List<VariableToProjectAdapter>();

        /// <summary>
        /// Equality rules used by PasteVariableComparer to decide whether a pasted variable already
        /// exists in the target document.
        /// </summary>
        private readonly IEnumerable<IVariablesEqualityRule> _variableRules;

        private readonly IImportMacroToProjectService _importMacroToProject;

        public DocumentPasteService(IEnumerable<CanSupportVariableValidator> variableValidators,
            IEnumerable<VariableToProjectAdapter> variableAdapters,
            IImportMacroToProjectService importMacroToProject)
        {
            // Copies the injected sequences into the lists so they are enumerated once, here; a
            // null argument fails construction.
            _variablesValidators.AddRange(variableValidators ?? throw new ArgumentNullException(nameof(variableValidators)));
            _variableAdapters.AddRange(variableAdapters ?? throw new ArgumentNullException(nameof(variableAdapters)));
            // The rule set is built here rather than injected, so it holds exactly one rule, for
            // network variables.
            _variableRules = new List<IVariablesEqualityRule>
            {
                new NetworkVariablesEqualityRule()
            };
            _importMacroToProject = importMacroToProject;
        }

        /// <summary>
        /// Errors from variable validation and from a failed insert are collected and returned with
        /// duplicates removed. Unexpected exceptions roll back the history transaction and are
        /// rethrown.
        /// </summary>
        public async Task<IEnumerable<string>> Paste(
            DrawingDataObject drawingObject,
            DrawingDocument document,
            IProgressHost<int> progress,
            IDrawingDocumentRepository drawingDocumentRepository,
            Device device,
            IMappingParameterRepository mappingParameterRepository)
        {
            if (drawingObject == null)
            {
                throw new ArgumentNullException(nameof(drawingObject));
            }

            var errorLog = new List<string>();

            // Old-to-new id table filled by CloneWithNewUniqueId; connection restoring later looks
            // up old element and port ids in it.
            var newElementsIds = new Hashtable();

            var loadProjectVariableReferencesProxy =
                new DynamicInOutProxy();

            // The source is the project document if one loads, otherwise the macro whose id
            // matches the clipboard document; if neither loads, the paste stops.
            var pastingDocument = await drawingDocumentRepository.LoadProjectDocumentWithoutVariableReferences(
                                  loadProjectVariableReferencesProxy,
                                  device)
                                  ??
                                  await drawingDocumentRepository.LoadMacroByUniqueId(drawingObject.DocumentUniqueId) ??
                                  throw new InvalidOperationException();

            var pastingElements = pastingDocument.ActiveLayer.Nodes
                .Where(item => drawingObject.ElementGuids.Contains(item.UniqueId))
                .ToList();

            var connectors = pastingElements
                .OfType<Connector>()
                .ToList();

            var comments = pastingElements
                .OfType<NTextShape>();

            // Connectors and comments are not cloned, so they get fresh ids in place to avoid
            // clashing with the originals already in the document.
            foreach (var item in connectors.Concat<NDiagramElement>(comments))
            {
                item.UniqueId = Guid.NewGuid();
            }

            // Captured before the clones are unlinked: maps each connector's new id to the ids of
            // its source-side output and input ports, which RestoreConnectionsBetweenElements
            // translates through newElementsIds.
            var connectorsPlugsDictionary = connectors
                .ToDictionary(connector => connector.UniqueId,
                    connector => (connector.GetOutputPort().UniqueId, connector.GetInputPort().UniqueId));

            var clonedElements = pastingElements
                .OfType<Element>().Select(item=>(Element)
                        item.CloneWithNewUniqueId(newElementsIds))
                .ToList();

            foreach (var item in clonedElements)
            {
                // Clones start with no links; RestoreConnectedElements rebuilds only the links
                // recorded in the clipboard object.
                item.UnlinkFromAllElements();
            }

            var macros = await drawingDocumentRepository.LoadAllMacros().ToListAsync();

            // The progress total is the macro count, and the whole count is reported at once after
            // the import.
            progress.Reset(Resources.MacroTemplatesPaste, macros.Count);

            if (macros.Count > 0)
            {
                // The macro being pasted from is excluded, so it is not imported into the project
                // as well.
                await _importMacroToProject.ImportMacroFromClipboard(macros.Where(item =>
                    item.UniqueId != drawingObject.DocumentUniqueId));
            }

            progress.Report(macros.Count);

            // проверить что можно вставить элементы в документ
            foreach (var item in clonedElements)
            {
                // Runs for every clone before any variable or node is added, so a refusal here
                // leaves the target document untouched.
                item.CanPasteToDocument(document);
            }

            // получить переменные которые не находятся в документе
            var pastingVariables = pastingDocument
                .ManagerInfoVariables
                .GetVariables()
                .Where(item => drawingObject.VariableGuids.Contains(item.UniqueId))
                .ToList();

            // Only variables the target lacks and that pass validation are kept, after adaptation;
            // these are also what gets removed if the insert fails.
            var addingVariables = GetAddingVariables(pastingVariables, document, errorLog);

            // вставка переменных
            InsertVariablesInDocument(document, addingVariables, progress, mappingParameterRepository);

            // вставка элементов на диаграмму
            var drawingView = (NDrawingView)document.Views.First();

            // History is optional: if the service is not a HistoryManager, the paste runs with no
            // undo grouping.
            var managerHistory = document.GetHistoryService() as HistoryManager;

            managerHistory?.StartTransaction(new GroupAction(@"Paste", document));

            try
            {
                // Comments are passed from the original filter rather than the already-enumerated
                // comments variable; both cover the same nodes, which now carry new ids.
                var transactionResult = PasteToDrawingView(
                    drawingView,
                    drawingObject.DocumentUniqueId,
                    clonedElements,
                    connectors,
                    pastingElements.OfType<NTextShape>(),
                    drawingObject,
                    connectorsPlugsDictionary, newElementsIds,
                    progress);

                progress.Report(1);

                if (transactionResult.Succeeded)
                {
                    // получить вставленные элементы
                    var newElements = drawingView.Selection.Nodes.OfType<Element>().ToList();

                    if (newElements.Count == 0 && pastingElements.Count == 0)
                    {
                        return errorLog.Distinct();
                    }

                    if (newElements.SequenceEqual(pastingElements))
                    {
                        throw new InvalidOperationException();
                    }

                    // далее начинается медленнная рестановка ссылок и переменных
                    progress.Reset(Resources.LinksRestoring, 1);

                    // Done before remapping so that floating ports start from their reset state on
                    // the pasted elements.
                    ResetElementFloatingPorts(newElements);

                    foreach (var element in newElements)
                    {
                        // заменить переменные старые на уже существующие одинаковые
                        var isSuccess = RemapVariables(
                            element,
                            document.ManagerInfoVariables,
                            pastingVariables);

                        // Connection actions are recorded only for elements whose variable was
                        // redirected to an existing one.
                        if (isSuccess)
                        {
                            foreach (var connector in element.GetConnectors())
                            {
                                managerHistory?.Record(new ConnectAction(document, connector));
                            }
                        }

                        element.OnPastedToDocument();
                    }

                    progress.Report(1);

                    return errorLog.Distinct();
                }

                // On a failed insert the variables added earlier are taken back out, and the
                // insert's error messages become one entry joined with HTML line breaks.
                document.RemoveVariableDescriptors(addingVariables);
                errorLog.Add(string.Join("<br/>", transactionResult.ErrorLog.ToArray()));
                return errorLog.Distinct();
            }
            catch (Exception)
            {
                // The exception is rethrown after rollback, so callers see it instead of an error
                // list.
                managerHistory?.Rollback();
                throw;
            }
            finally
            {
                managerHistory?.Commit();
            }
        }

        /// <summary>
        /// Assigns the target document as owner of each new variable, registers the variables, and
        /// raises a deferred added event for each network variable with its mapping parameter.
        /// </summary>
        private static void InsertVariablesInDocument(DrawingDocument document,
            IEnumerable<BaseVariableInfo> addingVariables,
            IProgressHost<int> progress,
            IMappingParameterRepository mappingParameterRepository)
        {
            var addingVariablesList = addingVariables.ToList();

            // With nothing to add, no progress is reset, nothing is registered and no events are
            // raised.
            if (addingVariablesList.Count <= 0) return;

            progress.Reset(Resources.VariablePaste, 1);

            SetOwnerVariableDescriptors(addingVariablesList, document.UniqueId);

            document.ManagerInfoVariables.AddRange(addingVariablesList);

            foreach (var variable in addingVariablesList.OfType<NetworkVariableInfo>())
            {
                var mappingParameter = mappingParameterRepository.LoadByVariableUniqueId(variable.UniqueId);

                DomainEvents.RaiseWithDeferredCreation(() =>
                    new NetworkVariableAddedEvent(variable.UniqueId, mappingParameter));
            }

            progress.Report(1);
        }

        /// <summary>
        /// Moves the pasted nodes so their bounds are centred in the viewport, inserts them at the
        /// end of the active layer, selects them and restores links and connector ends. Any
        /// exception is turned into a failed result after the document transaction is rolled back.
        /// </summary>
        private static NTransactionResult PasteToDrawingView(
            NDrawingView originalDrawingView,
            Guid sourceDocumentGuid,
            IEnumerable<Element> clonedElements,
            IEnumerable<Connector> connectors,
            IEnumerable<NTextShape> comments,
            DrawingDataObject drawingDataObject,
            Dictionary<Guid, (Guid OutputPortUniqueId, Guid InputPortUniqueId)> connectorsPortsDictionary,
            IDictionary newElementsIds,
            IProgressHost<int> progress)
        {
            var clonedElementsList = clonedElements.ToList();
            var connectorsList = connectors.ToList();

            progress.Reset(Resources.ElementsPaste, 1);

            // The Init/EndInit pair brackets the batch edit; EndInit is reached on both the
            // success and the failure path.
            originalDrawingView.BeginInit();

            // One node list of elements, connectors and comments, so the move, insert and
            // selection all act on the same set.
            var elementsToPasteCollection = clonedElementsList
                .Concat<NDiagramElement>(connectorsList)
                .Concat(comments)
                .ToNNodeList();

            var transactionResult = new NTransactionResult(NDR.TransactionPaste);

            originalDrawingView.Document.StartTransaction(NDR.TransactionPaste);

            try
            {
                var moveCommand = new NBatchTranslate(null, elementsToPasteCollection);

                var elementsBounds = moveCommand.Bounds;

                var viewBounds = originalDrawingView.Viewport.Bounds;

                // Shifts the nodes' bounds centre onto the viewport centre; for example, viewport
                // X 0 and Right 200 give centre 100, and elements X 300 and Right 400 give 350, so
                // distanceX is 100 - 350 = -250.
                var distanceX = (float)(((viewBounds.X + viewBounds.Right) / 2) - ((elementsBounds.X + elementsBounds.Right) / 2));
                var distanceY = (float)(((viewBounds.Y + viewBounds.Bottom) / 2) - ((elementsBounds.Y + elementsBounds.Bottom) / 2));
                transactionResult.Combine(moveCommand.Translate(distanceX, distanceY, true, false), false);

                var insertCommand = new NBatchInsert(originalDrawingView.Document, elementsToPasteCollection);
                transactionResult.Combine(
                    insertCommand.Insert(
                        originalDrawingView.Document.ActiveLayer,
                        originalDrawingView.Document.ActiveLayer.ChildrenCount(),
                        false),
                    false);

                // Paste reads this selection back to find the inserted elements.
                originalDrawingView.Selection.SingleSelect(elementsToPasteCollection);

                // Pairs each recorded element's new id, found through newElementsIds, with the old
                // id of the element it was linked to, by matching index in the two parallel
                // clipboard lists.
                var connectedElementsGuids = drawingDataObject.ConnectedElementsGuidsKeys
                    .Select((item, i) => (
                        NewUniqueId: (Guid)newElementsIds[item],
                        OldUniqueId: drawingDataObject.ConnectedElementsGuidsValues[i]));

                RestoreConnectedElements(
                    originalDrawingView.Document.ActiveLayer.Nodes.OfType<Element>(),
                    connectedElementsGuids, newElementsIds);

                RestoreConnectionsBetweenElements(connectorsList, clonedElementsList, connectorsPortsDictionary, newElementsIds);
            }
            catch (Exception e)
            {
                originalDrawingView.Document.Rollback();
                originalDrawingView.EndInit();
                transactionResult.LogError(e);
                transactionResult.Status = TransactionResultStatus.Failed;
                return transactionResult;
            }

            // Commit happens only on success; the catch block already rolled back and ended init,
            // then returned.
            originalDrawingView.Document.Commit();

            originalDrawingView.EndInit();

            return transactionResult;
        }

        // заменить переменные старые на уже существующие одинаковые
        private static bool RemapVariables(Element element, VariableInfoManager manager,
            IEnumerable<IVariableDescriptor> copyVariables)
        {
            // Elements without a variable property, or whose variable was not among the pasted
            // ones, keep their variable and report false.
            if (!(element.Property is IElementVariableProperty elementProperty)) return false;

            var variableId = elementProperty.VariableUniqueId;

            var sourceVar = copyVariables.FirstOrDefault(v => v.UniqueId == variableId);

            if (sourceVar == null) return false;

            // A match must have a different id, the same runtime type, the same variable type and
            // the same name; the first such project variable is used.
            var varInProject = manager.GetVariables(v =>
                v.UniqueId != variableId &&
                v.GetType() == sourceVar.GetType() &&
                v.TypeVariable == sourceVar.TypeVariable &&
                v.NameVariable == sourceVar.NameVariable).FirstOrDefault();

            var isSuccess = varInProject != null;

            if (varInProject == null) return isSuccess;

            elementProperty.VariableDescriptor = varInProject;

            return isSuccess;
        }

        // восстановить связи между элементными блоками и полекситами
        private static void RestoreConnectedElements(
            IEnumerable<Element> allExistElements,
            IEnumerable<(Guid OldElementGuid, Guid OldConnectedElementGuid)> connectedElementsGuids,
            IDictionary newElementsIds)
        {
            var elementsDictionary = allExistElements
                .ToDictionary(item => item.UniqueId);

            foreach (var ui in connectedElementsGuids)
            {
                if (!elementsDictionary.TryGetValue(ui.OldElementGuid, out var element))
                {
                    throw new InvalidOperationException();
                }

                // A partner that was pasted too maps to its new id. Otherwise variable-container
                // elements keep the old id, meaning a partner already in the document, and any
                // other element gets Guid.Empty and is skipped.
                var newConnectedElementId = newElementsIds.Contains(ui.OldConnectedElementGuid) ?
                    (Guid)newElementsIds[ui.OldConnectedElementGuid] : element is IVariableDescriptorContainer ? ui.OldConnectedElementGuid : Guid.Empty;

                if (newConnectedElementId == Guid.Empty)
                {
                    continue;
                }

                // A partner id that is not among the layer's elements is skipped without error.
                if (!elementsDictionary.TryGetValue(newConnectedElementId, out var newElement))
                {
                    continue;
                }

                newElement.AddToLinkedElementList(element);

                element.AddToLinkedElementList(newElement);
            }
        }

        /// <summary>
        /// Except drops variables the comparer finds equal to existing ones and also removes
        /// repeats within the pasted set; the survivors are validated and then adapted against the
        /// current variables.
        /// </summary>
        private ICollection<BaseVariableInfo> GetAddingVariables(
            IEnumerable<BaseVariableInfo> allVariables,
            DrawingDocument document,
            ICollection<string> errorLog)
        {
            var currentVariables = document.ManagerInfoVariables.GetVariables().ToList();

            // переменные которые можно добавить 
            return allVariables
                .Except(currentVariables, new PasteVariableComparer(_variableRules))
                .Where(v => CanAddVariable(v, errorLog))
                .Select(v => AdaptVariable(v, currentVariables))
                .ToList();
        }

        private bool CanAddVariable(BaseVariableInfo info, ICollection<string> errorLog)
        {
            // All stops at the first validator that rejects, so later validators neither run nor
            // log for that variable.
            return _variablesValidators.All(v => v.Validate(info, errorLog));
        }

        private BaseVariableInfo AdaptVariable(BaseVariableInfo info,
            IEnumerable<BaseVariableInfo> currentVariables)
        {
            // With no adapters the variable is returned unchanged; otherwise each adapter sees the
            // result of the one before it.
            return _variableAdapters.Aggregate(info,
                (current, adapter) => adapter.AdaptVariable(current, currentVariables));
        }

        private static void SetOwnerVariableDescriptors(IEnumerable<BaseVariableInfo> variableInfos, Guid documentUniqueId)
        {
            foreach (var item in variableInfos)
            {
                item.OwnerUniqueId = documentUniqueId;
            }
        }

        /// <summary>
        /// Resets floating ports per element; an element with any unavailable floating port has
        /// none of them reset.
        /// </summary>
        private static void ResetElementFloatingPorts(IEnumerable<Element> elements)
        {
            foreach (var item in elements.SelectMany(GetAvailableFloatPorts))
            {
                item.ResetFloatingPort();
            }
        }

        private static IEnumerable<PortConnection> GetAvailableFloatPorts(Element element)
        {
            var floatingPorts = element.GetFloatingPorts().ToList();

            // All or nothing per element: one unavailable floating port yields an empty sequence
            // for the whole element.
            return floatingPorts.Any(item => !item.IsAvailable()) ?
                Enumerable.Empty<PortConnection>() : floatingPorts;
        }

        private static void RestoreConnectionsBetweenElements(IEnumerable<Connector> connectors,
            IEnumerable<Element> elements,
            IDictionary<Guid, (Guid OutputPortUniqueId, Guid InputPortUniqueId)> connectionsPortsDictionary,
            IDictionary newElementsIds)
        {
            // Indexes every port of the cloned elements by its new id; duplicate port ids would
            // make this throw.
            var portDictionary = elements
                .SelectMany(item => ((NShape)item).Ports.Nodes.Cast<PortConnection>())
                .ToDictionary(item => item.UniqueId);

            // A port id with no cloned port throws, which the caller's catch turns into a failed
            // paste result.
            PortConnection GetPortByUniqueId(Guid portId)
            {
                if (!portDictionary.TryGetValue(portId, out var port))
                {
                    throw new InvalidOperationException();
                }

                return port;
            }

            foreach (var connector in connectors)
            {
                // Each connector's recorded source port ids are translated to the clones' port ids
                // before it is attached from output port to input port.
                connector.ConnectTo(
                    GetPortByUniqueId((Guid)newElementsIds[
                        connectionsPortsDictionary[connector.UniqueId].OutputPortUniqueId]),
                    GetPortByUniqueId((Guid)newElementsIds[
                        connectionsPortsDictionary[connector.UniqueId].InputPortUniqueId]));
            }
        }

        #region INServiceMembers

        /// <summary>
        /// The name is fixed; assignments are ignored.
        /// </summary>
        public string Name
        {
            get => "IPasteService";
            set { }
        }

        public ServiceStatus Status => ServiceStatus.Active;

        /// <summary>
        /// No references are provided; any request throws.
        /// </summary>
        public object ProvideReference(Type referenceType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lifecycle calls are no-ops, since Status always reports Active.
        /// </summary>
        public void Pause()
        {
        }

        public void Restart()
        {
        }

        public void Resume()
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        #endregion
    }
}
