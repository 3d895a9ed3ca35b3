/*
 * Keeps drawing documents in memory as serializable store models keyed by document id, and
 * rebuilds live documents from them. Store and StoreProject turn the active layer's elements,
 * connectors and comment shapes plus a document snapshot into a macro or project store model. The
 * load methods run the reverse path: translate the stored nodes, build the document from a
 * snapshot, insert the nodes in z-order, and relink elements and ports. While loading,
 * domain-event handlers collect reference-restore commands and z-orders that translation reports.
 * The project load methods run those commands only after project settings are restored into the
 * shared settings repository. Serialize and Deserialize move the whole dictionary to and from
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.IO;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using Nevron.GraphicsCore;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.General;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.ApplicationLayer;
using AQteck.DeviceModules.Models;
using AQteck.InterfaceRs485.Models;
using Owen.ProgrammableRelay;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.DomainLayer.Entities;
using ImageConverter = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// In-memory repository whose entries can be written to or read from JSON. Project lookups
    /// expect at most one project model among the entries.
    /// </summary>
    public sealed class DrawingDocumentRepository : IDrawingDocumentRepository
    {
        /// <summary>
        /// Resolves device descriptions: by the stored dev value for projects, or the macro target
        /// for macros.
        /// </summary>
        private readonly IDeviceTargetRepository _deviceTargetRepo;
        /// <summary>
        /// Shared settings store. Project loading clears and refills it, and the restore-command
        /// repositories and variable-reference translators read from it.
        /// </summary>
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        /// <summary>
        /// Keyed by document UniqueId, so storing a document again replaces its earlier entry. It
        /// is not readonly because Deserialize swaps in a whole new dictionary.
        /// </summary>
        private Dictionary<Guid, BaseDocumentStoreModel> _dictionary = new();

        /// <summary>
        /// Indented output, plus the custom converters that read and write the polymorphic store
        /// models. Serialize, SerializeToStream and Deserialize all use these same options, so the
        /// formats match.
        /// </summary>
        private readonly JsonSerializerOptions _settings = new()
        {
            WriteIndented = true,
            Converters = { new DocumentConverter(), new ElementConverter(), new PrimitiveConverter(),
                           new VariableInfoConverter(), new ObjectToInferredTypesConverter(), new ConnectorConverter(),
                           new DeviceInterfaceConverter(),new ImageConverter(), new ProjectSettingConverter(),
                           new DeviceDifferencesConverter(),new ExternalVariableReferenceConverter(),new MacroPropertyConverter() }
        };

        public DrawingDocumentRepository(IDeviceTargetRepository deviceTargetRepo, IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _deviceTargetRepo = deviceTargetRepo ?? throw new ArgumentNullException(nameof(deviceTargetRepo));
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        }

        /// <summary>
        /// Captures the active layer's elements, connectors and comment shapes and stores them as a
        /// macro model or a project model. The choice depends on the document's runtime type.
        /// </summary>
        public async Task Store(DrawingDocument drawingDocument)
        {
            var elements = drawingDocument.ActiveLayer.Nodes.OfType<Element>().ToList();
            var connectors = drawingDocument.ActiveLayer.Nodes.OfType<Connector>().ToList();
            var commentBlocks = drawingDocument.ActiveLayer.Nodes.OfType<NTextShape>().ToList();

            // Macros are stored with metadata that has no screenshot. The stored event is raised
            // only after the dictionary entry exists, so handlers can already see the new model.
            if (drawingDocument is Macro macro)
            {
                _dictionary[drawingDocument.UniqueId] = MacroStoreModel.From(macro.CreateSnapshot(null),
                                                                             elements, connectors, commentBlocks, MacroMetaData.CreateWithoutScreenshot(macro.MetaData));
                await DomainEvents.RaiseWithDeferredCreationAsync(() => new MacroTemplateStoredEvent(drawingDocument.UniqueId));
            }
            else
            {
                // Passing null to CreateSnapshot applies no variable filter, unlike StoreProject.
                _dictionary[drawingDocument.UniqueId] = ProjectDocumentStoreModel.From(drawingDocument.CreateSnapshot(null),
                                                                                       elements, connectors, commentBlocks, _projectSettingsModelRepo);
            }
        }

        /// <summary>
        /// Stores only the nodes and variables that pass the given specifications. Other document
        /// types are refused with InvalidOperationException before anything is written.
        /// </summary>
        public void StoreProject(DrawingDocument drawingDocument,
                                 ISpecification<INDiagramElement> elementSpecification, ISpecification<BaseVariableInfo> variableSpecification)
        {
            if (!ProjectDocumentTypeSpecification.Instance.IsSatisfied(drawingDocument.GetType()))
            {
                throw new InvalidOperationException();
            }

            // One filter pass over the active layer, then split by node type. A node rejected by
            // elementSpecification is left out whatever its type.
            var elementsAndComments = drawingDocument.ActiveLayer.Nodes.Where(elementSpecification.IsSatisfied).ToList();

            var elements = elementsAndComments.OfType<Element>().ToList();
            var connectors = elementsAndComments.OfType<Connector>();
            var commentBlocks = elementsAndComments.OfType<NTextShape>();

            _dictionary[drawingDocument.UniqueId] = ProjectDocumentStoreModel.From(drawingDocument.CreateSnapshot(variableSpecification),
                                                                                   elements, connectors, commentBlocks,
                                                                                   _projectSettingsModelRepo);
        }

        /// <summary>
        /// Rebuilds the project document with its elements, connectors, comments and project
        /// settings. It restores only the RS-485 variable, device, interface and extension-module
        /// references. It returns null when no project model is stored, and SingleOrDefault throws
        /// if more than one is stored.
        /// </summary>
        public async Task<DrawingDocument?> LoadProjectDocumentWithoutVariableReferences(IDynamicInOutProxy dynamicInOutProxy, Device device)
        {
            var storeModel = _dictionary.Values.OfType<ProjectDocumentStoreModel>().SingleOrDefault();

            if (storeModel == null)
            {
                return null;
            }

            // Legacy device codes are remapped before lookup; see GetCorrectDevValue. An unknown
            // device aborts the load with a formatted message.
            string devValue = GetCorrectDevValue(storeModel.DocumentModel.DevValue);
            var dd = _deviceTargetRepo.GetByDevValue(devValue)?.GetDeviceDescription() ??
                     throw new InvalidOperationException(string.Format(Resources.String423, devValue));

            var deviceDescription = dd;

            var restoreRs485VariableCommands = new List<RestoreReferenceToRs485VariableCommand>();
            var restoreDeviceCommands = new List<RestoreReferenceToRs485DeviceCommand>();
            var restoreInterfaceCommands = new List<RestoreReferenceToInterfaceCommand>();
            var restoreExtensionModuleCommands = new List<RestoreReferenceToExtensionModuleCommand>();
            var nodeZOrders = new Dictionary<Guid, int>();

            // The handlers stay registered until the method returns. Every discovery event raised
            // during translation, insertion and settings restore is therefore turned into a
            // deferred command or a z-order entry.
            using var _ = RegisterDomainEvents(restoreRs485VariableCommands,
                                               restoreDeviceCommands, restoreInterfaceCommands, restoreExtensionModuleCommands,
                                               nodeZOrders);

            // The translator fills this with (element, linked node id) pairs. They can only be
            // resolved after every element exists.
            var connectedElementCollection = new List<(Element, Guid)>();

            var elements = storeModel.DocumentModel.Elements
                                     .Select(item => DrawingDocumentTranslator.From(item, connectedElementCollection, dynamicInOutProxy))
                                     .ToList();

            // A missing connector list is treated as empty. The list keeps the stored order, which
            // RestoreConnectionsBetweenElements relies on when it matches connectors to store
            // models by index.
            var connectors = storeModel.DocumentModel.ConnectorModels?
                                       .Select(DrawingDocumentTranslator.From) ?? Enumerable.Empty<Connector>();
            var connectorList = new List<Connector>(connectors);

            var commentBlocks = storeModel.DocumentModel.CommentBlockModels
                                          .Select(item => item.CreateTextShape())
                                          .ToList();

            var document = DrawingDocument.FromSnapshot(CreateDocumentSnapshot(storeModel.DocumentModel, deviceDescription));

            await InsertElementsToDocument(elements, connectorList, commentBlocks,
                                           document, nodeZOrders, connectedElementCollection, storeModel.DocumentModel.ConnectorModels);

            // This must run before ExecuteRestoreCommands. The repositories built there read
            // _projectSettingsModelRepo, which this call clears and refills with the stored
            // settings.
            RestoreProjectSettings(storeModel.ProjectSettingModels, device, deviceDescription);

            ExecuteRestoreCommands(restoreRs485VariableCommands, restoreDeviceCommands,
                                   restoreInterfaceCommands, restoreExtensionModuleCommands);

            return document;
        }

        /// <summary>
        /// Looks up the entry by id. An entry that exists but is not a macro model throws
        /// InvalidOperationException. When the id is absent, the conditional yields null in place
        /// of a task.
        /// </summary>
        public Task<Macro?> LoadMacroByUniqueId(Guid documentUId)
        {
            return _dictionary.TryGetValue(documentUId, out var dc) ?
                   LoadMacroFromStoreModel(dc as MacroStoreModel ?? throw new InvalidOperationException()
                                           ) : null;
        }

        /// <summary>
        /// A fuller variant of the load above that also restores variable references and external
        /// variable references, and reports container changes. When no project model is stored it
        /// throws instead of returning null.
        /// </summary>
        public async Task<DrawingDocument?> LoadProjectDocument(IDynamicInOutProxy dynamicInOutProxy, Device device)
        {
            var storeModel = _dictionary.Values.OfType<ProjectDocumentStoreModel>().SingleOrDefault() ??
                             throw new InvalidOperationException();

            string devValue = GetCorrectDevValue(storeModel.DocumentModel.DevValue);
            var dd = _deviceTargetRepo.GetByDevValue(devValue)?.GetDeviceDescription() ??
                     throw new InvalidOperationException(string.Format(Resources.String423, devValue));

            var deviceDescription = dd;

            var restoreVariableCommands = new List<RestoreReferenceToVariableCommand>();
            var restoreRs485VariableCommands = new List<RestoreReferenceToRs485VariableCommand>();
            var restoreDeviceCommands = new List<RestoreReferenceToRs485DeviceCommand>();
            var restoreInterfaceCommands = new List<RestoreReferenceToInterfaceCommand>();
            var restoreExtensionModuleCommands = new List<RestoreReferenceToExtensionModuleCommand>();
            var nodeZOrders = new Dictionary<Guid, int>();

            // In addition to the shared handlers, reference-to-variable events from the RS-485 and
            // extension-module models are collected. These commands need the finished document's
            // variable manager.
            using var _ = RegisterDomainEvents(restoreRs485VariableCommands, restoreDeviceCommands, restoreInterfaceCommands,
                                               restoreExtensionModuleCommands, nodeZOrders)
                          .Union(DomainEvents.RegisterHandler<AQteck.InterfaceRs485.Models.ReferenceToVariableDiscoveredEvent>(ev => restoreVariableCommands.Add(RestoreReferenceToVariableCommand.FromRs485(ev))))
                          .Union(DomainEvents.RegisterHandler<AQteck.DeviceModules.Models.ReferenceToVariableDiscoveredEvent>(ev => restoreVariableCommands.Add(RestoreReferenceToVariableCommand.FromExtensionModules(ev))));

            var connectedElementCollection = new List<(Element, Guid)>();

            var elements = storeModel.DocumentModel.Elements
                                     .Select(item => DrawingDocumentTranslator.From(item, connectedElementCollection, dynamicInOutProxy))
                                     .ToList();

            var connectors = storeModel.DocumentModel.ConnectorModels?
                                       .Select(DrawingDocumentTranslator.From) ?? Enumerable.Empty<Connector>();
            var connectorList = new List<Connector>(connectors);

            var commentBlocks = storeModel.DocumentModel.CommentBlockModels
                                          .Select(item => item.CreateTextShape())
                                          .ToList();

            var document = DrawingDocument.FromSnapshot(CreateDocumentSnapshot(storeModel.DocumentModel, deviceDescription));

            await InsertElementsToDocument(elements, connectorList, commentBlocks,
                                           document, nodeZOrders,
                                           connectedElementCollection, storeModel.DocumentModel.ConnectorModels);

            var parameterChangedEvents = new List<ContainerParameterChangedEvent>();

            // Container parameter changes raised while settings are restored are gathered here.
            // They are then reported as a single ContainerChangedEvent instead of one event each.
            using (DomainEvents.RegisterHandler<ContainerParameterChangedEvent>(ev => parameterChangedEvents.Add(ev)))
            {
                RestoreProjectSettings(storeModel.ProjectSettingModels, device, deviceDescription);
            }

            var variableReferenceFromContainerCreatedEvents = new List<VariableReferenceFromContainerCreatedEvent>();
            // References created from containers while external references are restored are
            // gathered here and raised later as one group event.
            using (DomainEvents.RegisterHandler<VariableReferenceFromContainerCreatedEvent>(ev => variableReferenceFromContainerCreatedEvents.Add(ev)))
            {
                RestoreExternalVariableReferences(storeModel.ExternalVariableReferences, document.ManagerInfoVariables);
            }

            if (variableReferenceFromContainerCreatedEvents.Any())
            {
                // The group event gets a variable repository built over all variables of the new
                // document, because null is passed to GetVariables.
                await DomainEvents.RaiseWithDeferredCreationAsync
                    (() => new VariableReferenceGroupCreatedEvent(variableReferenceFromContainerCreatedEvents, deviceDescription,
                                                                  new ContainersVer2.VariableInfoRepository(new DomainLayer.VariableInfoRepository(document.ManagerInfoVariables.GetVariables(null)))));
            }

            if (parameterChangedEvents.Any())
            {
                await DomainEvents.RaiseWithDeferredCreationAsync(() => new ContainerChangedEvent(parameterChangedEvents, deviceDescription));
            }

            // Variable references are resolved against the rebuilt document first. After that, the
            // RS-485 and module references are resolved against the repositories over the restored
            // settings.
            restoreVariableCommands.ForEach(item => item.Execute(document.ManagerInfoVariables));
            ExecuteRestoreCommands(restoreRs485VariableCommands, restoreDeviceCommands, restoreInterfaceCommands,
                                   restoreExtensionModuleCommands);

            return document;
        }

        /// <summary>
        /// Each store model's load task is created lazily as the sequence is enumerated and awaited
        /// before the next one starts, so macros load one at a time.
        /// </summary>
        public async IAsyncEnumerable<Macro> LoadAllMacros()
        {
            foreach(var task in _dictionary.Values.OfType<MacroStoreModel>().Select(LoadMacroFromStoreModel))
            {
                yield return await task;
            }
            
        }

        /// <summary>
        /// Matches on the id inside the stored document model, not on the dictionary key.
        /// </summary>
        public bool ContainsMacro(Guid macroUId)
            => _dictionary.Values.OfType<MacroStoreModel>().Any(item => item.DocumentModel.UniqueId == macroUId);

        /// <summary>
        /// True only when both the macro id and its last-update marker match, so a stale copy of a
        /// macro does not count.
        /// </summary>
        public bool ContainsMacro(Guid macroUId, Guid lastUpdatingId)
            => _dictionary.Values.OfType<MacroStoreModel>()
                          .Any(item => item.DocumentModel.UniqueId == macroUId && item.LastUpdatingId == lastUpdatingId);

        public void Clear() => _dictionary.Clear();

        public int GetMacroCount() => _dictionary.Values.OfType<MacroStoreModel>().Count();

        public bool RemoveByUniqueId(Guid uniqueId) => _dictionary.Remove(uniqueId);

        /// <summary>
        /// Returns the stored value as is, without the remapping that GetCorrectDevValue applies
        /// during loading. It throws when no project model, or more than one, is stored.
        /// </summary>
        public string LoadProjectDocumentDevValue()
            => (_dictionary.Values.OfType<ProjectDocumentStoreModel>().SingleOrDefault() ?? throw new InvalidOperationException()).DocumentModel.DevValue;


        /// <summary>
        /// Rebuilds a macro against the macro target device. Only z-order events are captured while
        /// the nodes and snapshot are built, and that handler is removed before insertion.
        /// </summary>
        private async Task<Macro> LoadMacroFromStoreModel(MacroStoreModel storeModel)
        {
            var nodeZOrders = new Dictionary<Guid, int>();
            var connectedElementCollection = new List<(Element, Guid)>();
            List<Element> elements;
            List<Connector> connectorList;
            List<NTextShape> commentBlocks;
            Macro macro;

            using (DomainEvents.RegisterHandler<NodeZOrderDiscoveredEvent>(ev => nodeZOrders.Add(ev.NodeUniqueId, ev.ZOrder)))
            {
                elements = storeModel.DocumentModel.Elements
                                     .Select(item => ElementTranslator.From(item, connectedElementCollection))
                                     .ToList();

                var connectors = storeModel.DocumentModel.ConnectorModels?
                                           .Select(DrawingDocumentTranslator.From) ?? Enumerable.Empty<Connector>();
                connectorList = new List<Connector>(connectors);

                var deviceDescription = _deviceTargetRepo.GetMacroTarget()?.GetDeviceDescription() ??
                                        throw new InvalidOperationException();

                var docSnapshot = CreateDocumentSnapshot(storeModel.DocumentModel, deviceDescription);

                commentBlocks = storeModel.DocumentModel.CommentBlockModels
                                          .Select(item => item.CreateTextShape())
                                          .ToList();

                // A stored password is decrypted and decoded as UTF-16 text. A null password stays
                // null.
                macro = Macro.FromSnapshot(new MacroDocumentSnapshot(docSnapshot,
                                                                     storeModel.Password is null ? null : Encoding.Unicode.GetString(CryptoService.Decrypt(storeModel.Password)),
                                                                     storeModel.LastUpdatingId), storeModel.MetaData.CreateMacroMetaData());
            }

            // Runs after the z-order handler is disposed, using the z-orders collected during
            // translation.
            await InsertElementsToDocument(elements, connectorList, commentBlocks, macro, nodeZOrders, connectedElementCollection, storeModel.DocumentModel.ConnectorModels);

            return macro;
        }

        /// <summary>
        /// Maps the stored document model and the resolved device description onto a snapshot.
        /// Bounds and the work rectangle are wrapped in NRectangleF, and stored variables are
        /// translated one by one.
        /// </summary>
        private static DrawingDocumentSnapshot CreateDocumentSnapshot(DrawingDocumentStoreModel m, DeviceDescription deviceDescription)
        {
            return new DrawingDocumentSnapshot(m.UniqueId, new NRectangleF(m.Bounds), m.ApplicationVersionCreated,
                                               m.Variables.Select(Serialization.VariableTranslator.From), m.LastChangingApplicationVersion,
                                               deviceDescription, new NRectangleF(m.WorkRectangle), m.KeyFileName);
        }

        /// <summary>
        /// Case-insensitive remapping of two legacy codes. For example, "PR120HA" becomes "PR120h"
        /// and "pr200" becomes "PR200aca". Any other value, including differently spelled ones, is
        /// returned unchanged.
        /// </summary>
        private static string GetCorrectDevValue(string dev)
        {
            if (string.Equals(dev, "pr120ha", StringComparison.OrdinalIgnoreCase))
            {
                return "PR120h";
            }

            if (string.Equals(dev, "pr200", StringComparison.OrdinalIgnoreCase))
            {
                return "PR200aca";
            }

            return dev;
        }

        /// <summary>
        /// Links each recorded element with its target in both directions. A target id with no
        /// matching element is skipped silently. ToDictionary throws if two elements share a
        /// UniqueId.
        /// </summary>
        private static void RestoreConnectedElements(IEnumerable<(Element Element, Guid NodeId)> connectedElements, IEnumerable<Element> allElements)
        {
            var dictionary = allElements.ToDictionary(item => item.UniqueId);

            foreach (var (element, connectedNodeUniqueId) in connectedElements)
            {
                if (dictionary.TryGetValue(connectedNodeUniqueId, out var connectedElement))
                {
                    connectedElement.AddToLinkedElementList(element);
                    element.AddToLinkedElementList(connectedElement);
                }
            }
        }

        /// <summary>
        /// Connectors and store models are matched by position, so both must come from the same
        /// ordered source. For example, with three models, connectors[0] is attached to the ports
        /// named by the first model, and so on.
        /// </summary>
        private static void RestoreConnectionsBetweenElements(ICollection<BaseConnectorStoreModel> connectorStoreModels,
                                                              IList<Connector> connectors,
                                                              IEnumerable<Element> elements)
        {
            // A null store list counts as empty. It then passes the count check only when no
            // connectors were built.
            connectorStoreModels ??= Array.Empty<BaseConnectorStoreModel>();
            if (connectorStoreModels.Count != connectors.Count)
            {
                throw new InvalidOperationException();
            }

            // Collects every port of every element under its id. A duplicate port id makes
            // ToDictionary throw.
            Dictionary<Guid, PortConnection> portDictionary = (from elem in elements
                                                               from port in elem.Ports.Nodes.Cast<PortConnection>()
                                                               select port).ToDictionary(item => item.UniqueId);

            // A connector that points at a port not found among the loaded elements aborts the
            // load.
            PortConnection GetPortByUniqueId(Guid portId) => portDictionary.TryGetValue(portId, out var result) ? result : throw new InvalidOperationException();

            // Unwraps the two connector kinds to their shared model. Any other kind is not
            // supported and throws.
            ConnectorStoreModel GetStoreModel(BaseConnectorStoreModel storeModel)
                 => storeModel switch
                 {
                     SimpleConnectorStoreModel simpleConnectorStoreModel => simpleConnectorStoreModel.ConnectorModel,
                     FeedBackConnectorStoreModel feedBackConnectorStoreModel => feedBackConnectorStoreModel.ConnectorModel,
                     _ => throw new NotSupportedException(),
                 };

            int i = 0;

            foreach (var connectorStoreModel in connectorStoreModels.Select(GetStoreModel))
            {
                var connector = connectors[i++];
                connector.ConnectTo(GetPortByUniqueId(connectorStoreModel.FromPortUId), GetPortByUniqueId(connectorStoreModel.ToPortUId));
            }
        }

        /// <summary>
        /// Inserts comments, elements and connectors into the document in stored z-order, then
        /// restores element links and connector ports. The z-order sort yields a new list, so the
        /// original connectors list keeps the order that connection restoring needs.
        /// </summary>
        private static async Task InsertElementsToDocument(IReadOnlyCollection<Element> elements,
                                                           IList<Connector> connectors,
                                                           IEnumerable<NTextShape> commentBlocks, NDrawingDocument document,
                                                           IDictionary<Guid, int> nodeZOrders,
                                                           IEnumerable<(Element, Guid)> connectedElementCollection,
                                                           ICollection<BaseConnectorStoreModel> connectorStoreModels)
        {
            #region Установка ZOrder-а.

            var diagramNodeZOrderComparer = new DiagramNodeZOrderComparer(nodeZOrders);

            // The comparer ranks nodes by the z-order each reported during translation.
            var diagramElements = commentBlocks.Cast<NDiagramElement>().Concat(elements).Concat(connectors)
                                               .OrderBy(item => item, diagramNodeZOrderComparer)
                                               .ToNNodeList();

            // With no nodes the batch insert is skipped, but the linking steps below still run.
            if (diagramElements.Count > 0)
            {
                // The naming and the batch insert run on a thread-pool thread.
                await Task.Run(() =>
                {
                    // Only unnamed nodes get names, numbered from zero in sort order.
                    AssignNamesToDiagramElements(diagramElements.OfType<INDiagramElement>().Where(item => string.IsNullOrEmpty(item.Name)));

                    // A null result or a failed insertion throws, and the exception surfaces
                    // through the awaited task.
                    if (new Nevron.Diagram.Batches.NBatchInsert(document, diagramElements)
                        .Append(document.ActiveLayer, false) is not { } insertion || !insertion.Succeeded)
                    {
                        throw new InvalidOperationException();
                    }
                });
            }
            #endregion


            // Linking happens after insertion, once all elements and ports exist.
            RestoreConnectedElements(connectedElementCollection, elements);
            RestoreConnectionsBetweenElements(connectorStoreModels, connectors, elements);
        }

        /// <summary>
        /// Registers the handlers both project loaders share and merges their removers into one
        /// disposable. Disposing it unregisters all of them. The z-order handler uses
        /// Dictionary.Add, so two events for the same node id would throw.
        /// </summary>
        private static DomainEvents.DomainEventRegistrationRemover RegisterDomainEvents(ICollection<RestoreReferenceToRs485VariableCommand> restoreRs485VariableCommands,
                                                                           ICollection<RestoreReferenceToRs485DeviceCommand> restoreDeviceCommands,
                                                                           ICollection<RestoreReferenceToInterfaceCommand> restoreInterfaceCommands,
                                                                           ICollection<RestoreReferenceToExtensionModuleCommand> restoreExtensionModuleCommands,
                                                                           IDictionary<Guid, int> nodeZOrders) =>
                   DomainEvents.RegisterHandler<ReferenceToRs485VariableDiscoveredEvent>(ev => restoreRs485VariableCommands.Add(RestoreReferenceToRs485VariableCommand.FromEvent(ev)))
                               .Union(DomainEvents.RegisterHandler<ReferenceToRs485DeviceDiscoveredEvent>(ev => restoreDeviceCommands.Add(RestoreReferenceToRs485DeviceCommand.FromEvent(ev))))
                               .Union(DomainEvents.RegisterHandler<ReferenceToInterfaceDiscoveredEvent>(ev => restoreInterfaceCommands.Add(RestoreReferenceToInterfaceCommand.FromEvent(ev))))
                               .Union(DomainEvents.RegisterHandler<ReferenceToExtensionModuleDiscoveredEvent>(ev => restoreExtensionModuleCommands.Add(RestoreReferenceToExtensionModuleCommand.FromEvent(ev))))
                               .Union(DomainEvents.RegisterHandler<NodeZOrderDiscoveredEvent>(ev => nodeZOrders.Add(ev.NodeUniqueId, ev.ZOrder)));

        /// <summary>
        /// Runs each group of commands against a fresh repository view of the current project
        /// settings, in a fixed order: variables, devices, interfaces, then extension modules.
        /// </summary>
        private void ExecuteRestoreCommands(List<RestoreReferenceToRs485VariableCommand> restoreRs485VariableCommands,
                                               List<RestoreReferenceToRs485DeviceCommand> restoreDeviceCommands,
                                               List<RestoreReferenceToInterfaceCommand> restoreInterfaceCommands,
                                               List<RestoreReferenceToExtensionModuleCommand> restoreExtensionModuleCommands)
        {
            var rs485VariableRepo = new Rs485VariableRepository(_projectSettingsModelRepo);
            restoreRs485VariableCommands.ForEach(item => item.Execute(rs485VariableRepo));

            var rs485DeviceRepo = new Rs485DeviceRepository(_projectSettingsModelRepo);
            restoreDeviceCommands.ForEach(item => item.Execute(rs485DeviceRepo));

            var rs485InterfaceRepo = new Rs485InterfaceRepository(_projectSettingsModelRepo);
            restoreInterfaceCommands.ForEach(item => item.Execute(rs485InterfaceRepo));

            var extensionModuleRepo = new ExtensionModuleRepository(_projectSettingsModelRepo);
            restoreExtensionModuleCommands.ForEach(item => item.Execute(extensionModuleRepo));
        }

        /// <summary>
        /// Replaces all current settings with the translated stored ones. Any device extension
        /// models among them are announced afterwards.
        /// </summary>
        private void RestoreProjectSettings(IEnumerable<BaseProjectSettingStoreModel> storeModels,
                                            Device device,
                                            DeviceDescription deviceDescription)
        {
            _projectSettingsModelRepo.Clear();
            // Created on first use only. The factory closure hands the same manager, built from
            // the device's Modbus master read and write functions, to every setting that asks for
            // one.
            NetworkVariableFunctionManager? functionManager = null;

            // ToList forces every translation to finish before the repository is filled.
            var restoredProjectSettingModels = storeModels
               .Select(item => ProjectSettingTranslator.From(item, device,
                                                             () => functionManager ??= new NetworkVariableFunctionManager(deviceDescription.MasterModbus.ReadFunctions,
                                                                                                                          deviceDescription.MasterModbus.WriteFunctions)))
               .ToList();

            foreach (var model in restoredProjectSettingModels)
            {
                _projectSettingsModelRepo.Add(model);
            }

            // The event is raised only when at least one extension model was restored, and it
            // receives the whole list at once.
            if (restoredProjectSettingModels.OfType<DeviceExtensionModel>().ToList() is { Count: > 0 } deviceExtensionModels)
            {
                DomainEvents.RaiseWithDeferredCreation(() => new DeviceExtensionModelsAddedToProjectEvent(deviceExtensionModels));
            }
        }

        /// <summary>
        /// Attaches each stored external reference to the variable it is bound to. A null list does
        /// nothing. An unknown variable id throws, and references already attached before it stay
        /// in place.
        /// </summary>
        private void RestoreExternalVariableReferences(IEnumerable<BaseExternalVariableReferenceStoreModel>? storeModels,
                                                       IVariableManager variableManager)
        {
            if (storeModels is null)
            {
                return;
            }

            // Both are built over the settings just restored, so references can resolve remote
            // variables and devices from them.
            var variableRepo = new RemoteVariableModelRepository(_projectSettingsModelRepo);
            var translator = new VariableReferenceTranslator(_projectSettingsModelRepo, variableRepo);

            foreach (var model in storeModels)
            {
                if (variableManager.GetVariableDescriptor(model.BindingVariableUniqueId) is { } variableDescriptor)
                {
                    variableDescriptor.AddVariableReference(translator.From(model));
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Assigns invariant-culture sequence numbers as names. For example, three elements get
        /// "0", "1" and "2". The counter starts at zero on every call.
        /// </summary>
        internal static void AssignNamesToDiagramElements(IEnumerable<INDiagramElement> elements)
        {
            uint index = 0u;

            foreach (var element in elements)
            {
                element.Name = (index++).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Writes every stored entry, macros and the project alike, as one indented JSON object
        /// keyed by document id.
        /// </summary>
        internal string Serialize()
        {
            return JsonSerializer.Serialize(_dictionary, _settings);
        }

        /// <summary>
        /// Writes the same JSON as Serialize, but asynchronously to a caller-supplied stream, which
        /// is not closed here.
        /// </summary>
        internal Task SerializeToStream(Stream stream)
        {
            return JsonSerializer.SerializeAsync(stream, _dictionary, _settings);
        }

        /// <summary>
        /// Replaces the whole dictionary, so any entries stored before the call are discarded.
        /// </summary>
        internal void Deserialize(string data)
        {
            _dictionary = JsonSerializer.Deserialize<Dictionary<Guid, BaseDocumentStoreModel>>(data, _settings)!;
        }
    }
}
