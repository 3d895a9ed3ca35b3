/*
 * Opens a saved project. Handle forces a compacting garbage collection and registers two
 * domain-event handlers that exist only while the load runs. It then loads the document and opens
 * it in a project tab. JSON files are read here by restoring ST functions, the drawing document
 * repository and, for device families that have one, the visualization module data around a call
 * to the Ver2 open processor. Other formats go to the next processor in the chain, if there is
 * one. Events raised during the load are served by handlers that build per-event repositories on
 * shared template and search services.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Proxies;
using System.Runtime;
using Owen.General;
using CommandProcessor;
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization
{
    internal sealed class DeserializeProjectCommandProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
    {
        private readonly IOpenProjectCommandProcessor<OpenProjectCommandVer2> _openJsonFormat;
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;

        private readonly DrawingDocumentRepository _drawingDocumentRepository;
        private readonly FunctionRepository _stFunctionRepository;
        private readonly ICommandProcessor _stContextProcessor;

        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly ISerializationView _mainView;

        public DeserializeProjectCommandProcessor(IOpenProjectCommandProcessor<OpenProjectCommandVer2> openJsonFormat,
            DrawingDocumentRepository drawingDocumentRepository,
            ISerializationView mainView,
            FunctionRepository stFunctionRepository,
            ICommandProcessor stContextProcessor,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IOpenProjectCommandProcessor<OpenProjectCommand>? next = null)
        {
            _openJsonFormat = openJsonFormat ?? throw new ArgumentNullException(nameof(openJsonFormat));
            // Optional; without it, every non-JSON project opens as null.
            _next = next;

            _drawingDocumentRepository = drawingDocumentRepository;
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
            _stFunctionRepository = stFunctionRepository;
            _stContextProcessor = stContextProcessor;
            _projectSettingsModelRepository = projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
        }

        public async Task<DrawingDocument?> Handle(OpenProjectCommand command)
        {
            // Compacts the large object heap once, on the full collection forced straight after.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();

            // These three are shared by every event handled during this call, while the
            // repositories tied to a device description are built anew for each event.
            var containerTemplateRepo = new ContainerTemplateRepository(new DescriptionItemFileRepository());
            var findDescriptorSectionService = new FindDescriptorSectionService();
            var findParameterPropertyService = new FindParameterPropertyService(new FindPropertySectionService());

            // The registration lives until Handle returns, so variable reference groups created
            // while loading are handled with the command at hand; the container handler below
            // lives the same span.
            using var _ = DomainEvents.RegisterAsyncHandler<VariableReferenceGroupCreatedEvent>(async ev =>
            {
                var deviceDescriptionRepository = new DeviceDescriptionRepository(ev.DeviceDescription, _projectSettingsModelRepository);
                var handler = new VariableReferenceGroupCreatedEventHandler(containerTemplateRepo,
                    deviceDescriptionRepository,
                    findDescriptorSectionService,
                    findParameterPropertyService,
                    ev.VariableInfoRepository,
                    command);
                await handler.Handle(ev);
            });

            using var handler = DomainEvents.RegisterAsyncHandler<ContainerChangedEvent>(async ev =>
            {
                var deviceDescriptionRepo = new DeviceDescriptionRepository(ev.DeviceDescription, _projectSettingsModelRepository);
                // The event's device family is passed on only if it is a ContainersVer2System,
                // otherwise null.
                var linkerDescriptionItemRepo = new LinkerDescriptionItemRepository(new DescriptionItemFileRepository(), ev.DeviceDescription.DeviceFamily as ContainersVer2System);
                var linkerEntriesRepository = new LinkerEntriesRepository(await linkerDescriptionItemRepo.LoadLinkDescriptionItemsAsync());
                var handler = new ContainerChangedEventHandler(containerTemplateRepo,
                    deviceDescriptionRepo,
                    findDescriptorSectionService,
                    linkerEntriesRepository,
                    findParameterPropertyService,
                    new TypeConverterProvider(),
                    command);

                await handler.Handle(ev);
            });
            
            // JSON is handled here; any other format goes to the next processor, or yields null
            // when there is none.
            var projectDocument = command.StorageFormat == StorageFormat.Json
                ? await DeserializeAsJson(command).WithAggregatedExceptions()
                : _next is null
                    ? null
                    : await _next.Handle(command).WithAggregatedExceptions();

            // A null document opens no tab.
            if (projectDocument is null)
                return null;

            _mainView.Presenter.AddTabOfProjectDocument(projectDocument, Resources.TitleProject, false);
            return projectDocument;
        }

        private async Task<DrawingDocument> DeserializeAsJson(OpenProjectCommand command)
        {
            command.ProgressPresenter.Text = Resources.ReadProjectFileText;
            var jsonPersistencyManage = new JsonPersistencyManager(_drawingDocumentRepository, _mainView.Presenter.VisualizationModule, _stFunctionRepository);

            // ST functions are restored first and only when the file holds them; their
            // initialization is queued on the serialization presenter rather than run now.
            var recoveredStFunctionRepository = await jsonPersistencyManage.LoadStFunctions(command.FileName).WithAggregatedExceptions();
            
            if (recoveredStFunctionRepository != null)
            {
                _stFunctionRepository.Deserialize(recoveredStFunctionRepository);
                command.SerializationPresenter.AddDeserializationCommand(new InitializeFunctionsAfterDeserializationCommand(_stContextProcessor, _stFunctionRepository));
            }

            var recoveredDrawingDocumentRepository = await jsonPersistencyManage.LoadDrawingDocumentRepository(command.FileName).WithAggregatedExceptions();
            // The drawing document repository is restored before the Ver2 processor runs, with no
            // null check on the loaded value.
            _drawingDocumentRepository.Deserialize(recoveredDrawingDocumentRepository);

            // Disposed when DeserializeAsJson returns, after the Ver2 processor has used it.
            using var dynamicInOutProxy = new DynamicInOutProxy();

            DrawingDocument projectDocument = await _openJsonFormat
                .Handle(new OpenProjectCommandVer2(command, dynamicInOutProxy)).WithAggregatedExceptions();
            // The visualization module is loaded by assembly and type name only for families that
            // have one; saved data is applied only when the file contains some.
            if (projectDocument.DeviceDescription.DeviceFamily.HasVisualizationModule())
            {
                var visualizationModule = command.LoadVisualizationModuleService
                    .LoadVisualizationModule("AQteck.Visualization.dll", "AQteck.Visualization.VisualizationAdapter");
                byte[]? visualizationModuleBinaryData = await jsonPersistencyManage
                    .LoadVisualizationRepository(command.FileName).WithAggregatedExceptions();

                if (visualizationModuleBinaryData != null)
                    visualizationModule.DeserializeFromJson(visualizationModuleBinaryData);
            }

            return projectDocument;
        }
    }
}
