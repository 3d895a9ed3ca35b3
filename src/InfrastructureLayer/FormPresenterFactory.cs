/*
 * Collects the application-wide services once in the constructor, then combines them in Create
 * with per-window objects to build a FormPresenter. Each Create call makes new device selection,
 * toolbar button, visualization loader, task launcher, status indicator and clipboard objects. The
 * repositories and factories from the constructor are shared by every presenter it builds.
 */
using CommandProcessor;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class FormPresenterFactory
    {
        private readonly AddOnsInstallerFacade _generalFactory;
        private readonly DeviceParameterFactory _deviceParameterFactory;
        private readonly IPluginManagerDialog _pluginManager;
        private readonly IShowViewServices _viewAdapters;
        private readonly IFunctionRepository _stFunctionRepo;
        private readonly IProjectSettingsModelRepository _modelInfoRepository;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IDeviceExtensionTargetRepository _deviceExtensionTargetRepo;
        private readonly ISimulationVariableRepository _simulationVariableRepo;
        private readonly IReadDevicePacketFileService _readZipFileService;
        private readonly IRunProgramBuilderFile _runProgramBuilderFile;
        private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;

        /// <summary>
        /// The parameters are stored without null checks. The concrete FunctionRepository is kept
        /// through the IFunctionRepository field, and the settings presenter factory parameter
        /// lands in _deviceSettingsPresenterFactory.
        /// </summary>
        public FormPresenterFactory(
            AddOnsInstallerFacade generalFactory,
            DeviceParameterFactory deviceParameterFactory,
            IPluginManagerDialog pluginManager,
            IDeviceSettingsPresenterFactory deviceSetiingsComponentsProviderFactory,
            IShowViewServices viewAdapters,
            FunctionRepository stFunctionRepo,
            IProjectSettingsModelRepository modelInfoRepository,
            IMappingParameterRepository mappingParameterRepository,
            IDeviceExtensionTargetRepository deviceExtensionTargetRepo,
            ISimulationVariableRepository simulationVariableRepo,
            IReadDevicePacketFileService readZipFileService,
            IRunProgramBuilderFile runProgramBuilderFile)
        {
            _generalFactory = generalFactory;
            _deviceParameterFactory = deviceParameterFactory;
            _pluginManager = pluginManager;
            _viewAdapters = viewAdapters;
            _stFunctionRepo = stFunctionRepo;
            _modelInfoRepository = modelInfoRepository;
            _mappingParameterRepository = mappingParameterRepository;
            _deviceExtensionTargetRepo = deviceExtensionTargetRepo;
            _simulationVariableRepo = simulationVariableRepo;
            _readZipFileService = readZipFileService;
            _runProgramBuilderFile = runProgramBuilderFile;
            _deviceSettingsPresenterFactory = deviceSetiingsComponentsProviderFactory;
        }

        /// <summary>
        /// Must be called on a thread that has a SynchronizationContext, such as the WinForms UI
        /// thread. Otherwise TaskScheduler.FromCurrentSynchronizationContext throws
        /// InvalidOperationException.
        /// </summary>
        internal FormPresenter Create(IFormView view, SerializationPresenter serializationPresenter,
            IMainFrameFacade facade, ImportComponentToProjectService importComponentToProjectService, 
            IDeviceTargetRepository deviceTargets, EventAggregator eventAggregator,
            ICommandProcessor stCommandProcessor, IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository, IDrawingDocumentRepository drawingDocumentRepo,
            IShowProgrammingViewService showProgrammingViewService)
        {
            // The device selection service is tied to the view's window.
            var selectPresenter = new SelectDeviceService(deviceTargets, view.Window);
            // One button collection is shared by the visualization module loader and the
            // presenter, so toolbar buttons added by the loader reach the presenter's toolbar.
            var buttonCollection = new ToolbarButtonCollection();
            var moduleLoader = new VisualizationModuleLoader(eventAggregator, facade, _simulationVariableRepo, buttonCollection, _modelInfoRepository, deviceTargets);
            // Arguments are positional, so their order must match the FormPresenter constructor
            // exactly.
            return new FormPresenter(view, serializationPresenter, _generalFactory, _deviceParameterFactory,
                facade, _pluginManager, importComponentToProjectService, deviceTargets, _deviceSettingsPresenterFactory, _viewAdapters, 
                new TaskLauncher(), selectPresenter, eventAggregator,
                buttonCollection, new StatusPanelIndicatorsPresenter(new InitializeIndicatorsService(), view),
                stCommandProcessor,
                _stFunctionRepo, _mappingParameterRepository, _modelInfoRepository, _deviceExtensionTargetRepo,
                containerTemplateRepository, descriptionItemRepository, drawingDocumentRepo,
                showProgrammingViewService, moduleLoader, _simulationVariableRepo, new ClipboardTool(),
                _readZipFileService, _runProgramBuilderFile)
            {
                // The scheduler is captured at creation time, so work the presenter queues on it
                // runs back on the creating thread.
                CurrentTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext()
            };
        }
    }
}
