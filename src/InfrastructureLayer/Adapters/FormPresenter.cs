/*
 * Acts as the main-window presenter for the relay program editor and holds the repositories and
 * services that the rest of this partial class shares. The constructor null-checks a few
 * dependencies, stores the rest, and builds helper services such as the compiler provider, device
 * polling and online debugging from the same injected repository instances. Changing the target
 * platform runs platform rules on the project document while domain-event handlers are registered
 * only for the length of that call. The update check reads two remote folders in parallel and
 * shows a popup for each newer version found. The popup links launch an elevated updater, and
 * add-on commands are composed through a MEF container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.MVP;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.PresentationLayer;
using AQteck.MessageBox;
using Ninject;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using Owen.ProgrammableRelay;
using Owen.General;
using ModulesDescription = System.Collections.Generic.IList<Owen.ProgrammableRelay.ModuleDescription>;
using ProgramRelayFBD.Proxies;
using Owen.Updater;
using Nevron.Diagram.WinForm;
using Nevron.UI;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Owen.ControlLibrary;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using STContext;
using System.ComponentModel.Composition;
using FileOpenFlags = System.IO.FileMode;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	public sealed partial class FormPresenter : 
		BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService,
		IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IShowingMessage, IMacroesLoader,
		IMainPresenter, ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter, 
		IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
	{
		/// <summary>
		/// Starts as the shared default state instance and is exposed read-only through
		/// MainFormState.
		/// </summary>
		private BaseMainFormState _mainFormState = DefaultMainFormState.Instance;
		public event System.Action<object, uint> SimulatorTimeCycleChanged;
		private IModuleVisualization _moduleVisualization;
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
		/// <summary>
		/// Set to TaskScheduler.Default in the constructor and used for the last step of
		/// CheckApplicationNewVersionAsync, so assigning a UI scheduler moves that step onto the UI
		/// thread.
		/// </summary>
		private TaskScheduler _currentTaskScheduler;
		/// <summary>
		/// Handed to FirmwareBrandRepository in GetAddOnCommands; nothing here adds entries, so it
		/// starts empty.
		/// </summary>
		private readonly List<VersionSchema> _mapVersions = new List<VersionSchema>();
		private Dictionary<string, string> _helpPages;
		public event System.EventHandler UpdatesStatusPanelShowing;
		public IDocumentContainer CurrentDocumentView { get; private set; }
		public event System.Action<object, NUIDocument> DocumentAdded;
		public event System.EventHandler WatchPanelVisibleChanged;
		private bool _isProgramming;

		private bool _watchPanelVisible;
		private bool _isTestUpdate;
		private bool _isOfflineMode;
		public event EventHandler ProjectDeviceDescriptionChanged;
		private bool _isExecutingSimulatorStep;
		public bool IsExecutingSimulatorStep => _isExecutingSimulatorStep;
		private DeviceDescription _currentDeviceDescription;
		private NButton _updatesStatusPanel;
		private readonly AddOnsInstallerFacade _addOnsInstallerFacade;
		private readonly SerializationPresenter _serializationPresenter;
		private readonly IDeviceParameterFactory _deviceParameterFactory;
		private readonly DebuggingSettingsViewModel _debuggingSettings;
		private readonly List<DrawingDocument> _schemeDocuments;
		internal bool IsOfflineMode { get => _isOfflineMode; set => _isOfflineMode = value; }
		private readonly IMainFrameFacade _mainFrameFacade;
		private readonly IPluginManagerDialog _pluginManager;
		private readonly TaskManager _updatingProgramTaskManager;
		private readonly IVariableReferenceService _variableReferenceService;
		private readonly OnlineDebuggingService _onlineDebuggingService;
		private readonly VariablesListPresenter _variablesPanelPresenter;
		private readonly IInitializeElementService _initializeElementService;
		private readonly ImportComponentToProjectService _importComponentToProjectService;
		private readonly IDeviceTargetRepository _deviceTargetRepo;
		private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;
		private readonly IShowViewServices _showViewServices;
		private readonly SessionConfiguration _sessionConfiguration;
		private readonly IDeviceExtensionTargetRepository _deviceModuleTargetRepository;
		private readonly IShowVariablesManager _showVariablesManager;
		private readonly ITaskLauncher _compilationTaskLauncher;
		private readonly ISelectDeviceService _selectDeviceService;
		private readonly IEventAggregator _eventAggregator;
		private readonly ISimulationVariableRepository _simulationVariableRepo;
		private readonly IToolbarCommandCollection _toolbarButtonsFromOtherContexts;
		private readonly StatusPanelIndicatorsPresenter _statusPanelIndicatorsPresenter;
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IMappingParameterRepository _mappingParameterRepository;
		private readonly CompilerFactoryProvider _compilerFactoryResolver;
		private readonly IDevicesPasswordRepository _devicesPasswordRepository;
		private readonly PollDeviceService _pollDeviceService;
		private readonly ExternalBuildingEnvironmentFactory _externalBuildingEnvironmentFactory;
		private readonly IFunctionRepository _stFunctionRepository;
		private readonly IShowProgrammingViewService _showProgrammingViewService;
		private readonly DeployMainDeviceTargetService _deployMainDeviceTarget;
		private readonly IContainerTemplateRepository _containerTemplateRepository;
		private readonly IDescriptionItemRepository _descriptionItemRepository;
		private readonly IDrawingDocumentRepository _drawingDocumentRepo;
		private readonly IVisualizationModuleLoader _visualizationModuleLoader;
		private readonly IClipboardTool _clipboardTool;
		private readonly IReadDevicePacketFileService _readDevicePacketFile;
		private readonly IRunProgramBuilderFile _runProgramBuilderFile;
		public BaseMainFormState MainFormState => _mainFormState;
		/// <summary>
		/// Captured when the field initializer runs, so it is the context of the thread that
		/// creates the presenter, or null if that thread has none.
		/// </summary>
		private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

		internal IDeviceParameterFactory DeviceParameterFactory => _deviceParameterFactory;

		internal Owen.ExternalInterfaces.ICommand DeviceOptionsCreateCommand { get; }

		public IModuleVisualization VisualizationModule => _moduleVisualization;

		internal IMainFrameFacade MainFrameFacade => _mainFrameFacade;

		public IPluginManagerDialog PluginManager => _pluginManager;

		/// <summary>
		/// The setter throws ArgumentNullException for null, so the scheduler read by the update
		/// check is never null.
		/// </summary>
		internal TaskScheduler CurrentTaskScheduler
		{
			get => _currentTaskScheduler;
			set => _currentTaskScheduler = value ?? throw new ArgumentNullException(nameof(value));
		}

		internal VariablesListPresenter VariablesPanelPresenter => _variablesPanelPresenter;

		/// <summary>
		/// Only view, serializationPresenter, parameterFactory and visualizationModuleLoader are
		/// null-checked; all other dependencies are stored as given.
		/// </summary>
		public FormPresenter(IFormView view, SerializationPresenter serializationPresenter, AddOnsInstallerFacade factoryFacade, IDeviceParameterFactory parameterFactory, IMainFrameFacade mainFrameFacade, IPluginManagerDialog pluginManager, ImportComponentToProjectService importComponentToProjectService, IDeviceTargetRepository targetRepository, IDeviceSettingsPresenterFactory deviceSettingsPresenterFactory, IShowViewServices showViewServices, ITaskLauncher compilationTaskLauncher, ISelectDeviceService selectDeviceService, IEventAggregator eventAggregator, IToolbarCommandCollection toolbarButtonsFromOtherContexts, StatusPanelIndicatorsPresenter statusPanelIndicatorsPresenter, ICommandProcessor stContextProcessor, IFunctionRepository stFunctionRepository, IMappingParameterRepository mappingParameterRepository, IProjectSettingsModelRepository projectSettingsModelRepository, IDeviceExtensionTargetRepository deviceExtensionTargetRepo, IContainerTemplateRepository containerTemplateRepository, IDescriptionItemRepository descriptionItemRepository, IDrawingDocumentRepository drawingDocumentRepo, IShowProgrammingViewService showProgrammingViewService,IVisualizationModuleLoader visualizationModuleLoader, ISimulationVariableRepository simulationVariableRepo, IClipboardTool clipboardTool, IReadDevicePacketFileService readZipFileService, IRunProgramBuilderFile runProgramBuilderFile) : base(view)
		{
			// The value is discarded; only the throw on a null view matters here.
			_ = view 
			    ?? throw new ArgumentNullException(nameof(view));
			
			_serializationPresenter = serializationPresenter 
			                          ?? throw new ArgumentNullException(nameof(serializationPresenter));
			
			_addOnsInstallerFacade = factoryFacade; 
			_mainFrameFacade = mainFrameFacade;
			_pluginManager = pluginManager;
			_deviceParameterFactory = parameterFactory 
			                          ?? throw new ArgumentNullException(nameof(parameterFactory));
			
			_projectSettingsModelRepo = projectSettingsModelRepository;
			_showProgrammingViewService = showProgrammingViewService;
			_visualizationModuleLoader = visualizationModuleLoader 
			                             ?? throw new ArgumentNullException(nameof(visualizationModuleLoader));
			
			_mappingParameterRepository = mappingParameterRepository;
			_currentTaskScheduler = TaskScheduler.Default;
			// This progress form is passed as the owner for the save commands of the
			// device-settings command.
			var saveCommandsOwner = new ShowProgressForm(view, null);
			DeviceOptionsCreateCommand = new CreateDeviceSettingCommand(view, 
				deviceSettingsPresenterFactory, projectSettingsModelRepository, saveCommandsOwner);
			_debuggingSettings = new DebuggingSettingsViewModel();
			_schemeDocuments = new List<DrawingDocument>();
			_updatingProgramTaskManager = new TaskManager();
			_variableReferenceService = showViewServices.GetVariableReferenceService();
			// The presenter passes itself twice because it implements the interfaces that the
			// variable list needs.
			_variablesPanelPresenter = new VariablesListPresenter(new ScrollDrawingViewService(_view), this, this);
			_initializeElementService = new InitializeElementService(drawingDocumentRepo);
			_importComponentToProjectService = importComponentToProjectService;
			_deviceTargetRepo = targetRepository;
			_deviceSettingsPresenterFactory = deviceSettingsPresenterFactory;
			_showViewServices = showViewServices;
			_sessionConfiguration = new SessionConfiguration(_view);
			_showVariablesManager = showViewServices.GetShowVariablesManagerService();
			_deviceModuleTargetRepository = deviceExtensionTargetRepo;
			_compilationTaskLauncher = compilationTaskLauncher;
			_selectDeviceService = selectDeviceService;
			_eventAggregator = eventAggregator;
			_simulationVariableRepo = simulationVariableRepo;
			_clipboardTool = clipboardTool;
			_readDevicePacketFile = readZipFileService;
			_runProgramBuilderFile = runProgramBuilderFile;
			
			_toolbarButtonsFromOtherContexts = toolbarButtonsFromOtherContexts;
			_statusPanelIndicatorsPresenter = statusPanelIndicatorsPresenter;

			_stContextProcessor = stContextProcessor;
			// Receives the same repository instances as the presenter, so compilers read the
			// project state this class edits.
			_compilerFactoryResolver = new CompilerFactoryProvider(
				_mappingParameterRepository,
				stFunctionRepository, 
				projectSettingsModelRepository,
				containerTemplateRepository, 
				descriptionItemRepository, 
				drawingDocumentRepo);
			
			// Created locally and shared with the polling service through the password-protection
			// wrapper, so devices remembered during polling land in this repository.
			_devicesPasswordRepository = new DevicesPasswordRepository();
			_pollDeviceService = new PollDeviceService(new RememberDeviceAsPasswordProtectedService(_devicesPasswordRepository),
				new DeviceDiscoveryTask(), _view);
				
			_onlineDebuggingService = new OnlineDebuggingService(compilationTaskLauncher);

			_externalBuildingEnvironmentFactory = new ExternalBuildingEnvironmentFactory(view, 
				_mappingParameterRepository, _projectSettingsModelRepo, descriptionItemRepository,
				containerTemplateRepository, runProgramBuilderFile);
			
			_stFunctionRepository = stFunctionRepository;
			_deployMainDeviceTarget = new DeployMainDeviceTargetService(targetRepository);
			_containerTemplateRepository = containerTemplateRepository;
			_descriptionItemRepository = descriptionItemRepository;
			_drawingDocumentRepo = drawingDocumentRepo;

			// Wires the view's CalibratingDevice event to this presenter once per instance.
			view.CalibratingDevice += OnCalibratingDevice;
		}

		internal void ChangeTargetPlatform(IChangeTargetPlatformService changeProjectPlatformService)
		{
			// Picks a device from the current device's group, taking the connected device into
			// account; null means no device was chosen, and the project is left unchanged.
			var selectedDevice = _selectDeviceService
				.ByDeviceGroup(GetDeviceDescription(), _view.ConnectedDescription);

			if (selectedDevice == null)
			{
				return;
			}

			// A missing project document is an error here, so it throws rather than returning.
			var projectDoc = _view.GetProjectDocument() ?? throw new InvalidOperationException();

			// The rules run for input filters, then clocks, then inputs and outputs; the extended
			// I/O factory is lazy and is built only if the I/O rule asks for it.
			var rules = new IChangeTargetPlatformRule[]
			{
				new InputFilterPlatformRule(projectDoc), 
				new ClocksPlatformRule(projectDoc, _view), 
				new InputOutputRule(projectDoc, this, new Lazy<ExtendedInputOutputDeviceFactory>(
					() => new ExtendedInputOutputDeviceFactory(selectedDevice)))
			};

			// Each handler is registered inside a using block, so its registration is disposed
			// when the change completes or throws. Removal events drop every settings model of the
			// reported type, and add events insert a model only when none of its type exists.
			using (DomainEvents.RegisterHandler<ModelToRemoveFromProjectSettingsDiscoveredEvent>(ev => {
				
				_projectSettingsModelRepo.RemoveAllByType(ev.ModelType);
			}))
			{
				using (DomainEvents.RegisterHandler<ModelForAddToProjectSettingsDiscoveredEvent>(ev =>
				{
					_projectSettingsModelRepo.AddIfNotExistByType(ev.Model);
				}))
				{
					using (DomainEvents.RegisterHandler<DeviceTargetWasDeployedEvent>(Handle))
					{
						changeProjectPlatformService.ChangeByRules(rules, selectedDevice, projectDoc);
						// Runs after the rules while the deploy-event handler is still registered,
						// so the resulting DeviceTargetWasDeployedEvent reaches Handle.
						_deployMainDeviceTarget.DeployByDevValue(selectedDevice.Dev);
					}
				}
			}
		}
		
		public void SetManagersToVariablePanel(IEnumerable<IVariableManager> variableManagers)
		{
			_variablesPanelPresenter.SetManagers(variableManagers);
		}
		
		public void ResetManagersToVariablePanel()
		{
			// Passes an empty sequence rather than null, so the panel is cleared the same way it
			// is filled.
			_variablesPanelPresenter.SetManagers(Enumerable.Empty<IVariableManager>());
		}

		internal DebuggingSettingsViewModel GetDebugSettungsViewModel() => _debuggingSettings;

		internal IEnumerable<IDeviceTarget> GetDeviceExtensionTargets()
		{
			// Filters by whatever device description the field holds at the time of the call.
			return _deviceModuleTargetRepository.GetCompatibleTargets(_currentDeviceDescription);
		}
		
		internal void RemoveSelectedElementsFromView(DrawingView view)
		{
			var selection = view.Selection.Nodes;
			// The view is notified before the batch is built, so it can react to the elements that
			// are about to go.
			view.BeforeRemovingElements(selection);
			
			var localBatch = new NBatchDelete(view.Document, view.Selection.Nodes);
			// When the batch reports that it cannot delete, the method returns quietly; a delete
			// that runs and fails throws with the batch's error log text.
			if (localBatch.CanDelete(false))
			{
				var r = localBatch.Delete(false);
				if (!r.Succeeded)
				{
					throw new InvalidOperationException(r.ErrorLog?.ToString());
				}
			}
		}

		public bool IsProgramming => _isProgramming;
		
		public bool WatchPanelVisible 
		{ 
			get => _watchPanelVisible; 
			set
			{
				// The event is raised only on a real change, so setting the same value twice fires
				// it once.
				if(_watchPanelVisible == value) { return; }

				_watchPanelVisible = value;
				FireWatchPanelVisibleChanged();
			}
		}
		internal bool IsTestUpdate { get => _isTestUpdate; set => _isTestUpdate = value; }

		internal void CheckUpdates(Form1 mainForm)
		{
			// The test flag selects which update server address is used.
			var addressOfNewVersion = Brand.Current.GetAddressOfUpdates(_isTestUpdate);
			var version = Assembly.GetExecutingAssembly().GetName().Version;
			// The start checks only while "Check for updates automatically" is on (stored by OnAutoCheckUpdatesClick).
			if (Equals(Microsoft.Win32.Registry.GetValue(NativeMethods.KeyUserData, "IsUpdates", bool.TrueString), bool.FalseString))
				return;

			// The folders are those of the updates window: new releases under NewRelease/, critical updates under the
			// current major.minor folder. A newer version shows its notice; a failed check shows nothing.
			var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
			var newReleaseAddress = Path.Combine(addressOfNewVersion, "NewRelease/");
			var criticalUpdateAddress = Path.Combine(addressOfNewVersion, $"{GetMajorMinorVersion()}/");
			CheckApplicationNewVersionAsync(newReleaseAddress).ContinueWith(task =>
			{
				if (version.IsLessByMajorMinor(task.Result))
					ShowNewReleaseMessage(task.Result, newReleaseAddress, mainForm);
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, scheduler);
			CheckApplicationNewVersionAsync(criticalUpdateAddress).ContinueWith(task =>
			{
				if (version.IsLessByBuildRevision(task.Result))
					ShowCriticalUpdateMessage(task.Result, criticalUpdateAddress, mainForm);
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, scheduler);
		}

		private async Task<IList<NCommand>> GetAddOnCommands(IWin32Window owner)
		{
			// The catalog and container are disposed when the method returns, which is after the
			// awaited add-on load finishes.
			using var catalog = new AggregateCatalog();

			using var container = new CompositionContainer(catalog);
			
			var getFirmwareService = new GetFirmwareService(
				new FirmwareBrandRepository(_mapVersions), 
				new FirmwareFileRepository(new DeviceDescriptionFileRepository()));
			
			// The replication processor and the event aggregator share the contract name
			// "ReplicationAddOn"; the aggregator is exported again without a name so add-ons can
			// import it either way.
			container.ComposeExportedValue<ICommandProcessor>("ReplicationAddOn", 
				new ReplicationAddOnCommandHandler(getFirmwareService,
					_eventAggregator, 
					_view, _externalBuildingEnvironmentFactory, 
					_mappingParameterRepository, 
					_projectSettingsModelRepo,
					_stFunctionRepository, 
					_readDevicePacketFile, 
					_stContextProcessor,
					_runProgramBuilderFile, 
					null
					)
			);
			
			container.ComposeExportedValue("ReplicationAddOn", _eventAggregator);
			
			container.ComposeExportedValue<ICommandProcessor>("OpcExport", new OpcExportProcessor(this));
			container.ComposeExportedValue<ICommandProcessor>("CloudExport", new CloudExportProcessor(this));
			container.ComposeExportedValue<ICommandProcessor>("OwenDeviceConfiguration", 
				new OwenDeviceConfigurationProcessor(this, _eventAggregator, _stFunctionRepository, _stContextProcessor, null));
			container.ComposeExportedValue(_eventAggregator);
			
			var result = await _addOnsInstallerFacade.LoadCommandFromAddons(container, owner).WithAggregatedExceptions();

			// The add-on results are copied into an array, so callers get a fixed list.
			return result.ToArray();
		}
		
		private IEnumerable<DeviceDescription> GetAllModuleDescriptions()
		{
			return ModuleDescriptionAgent.Instance.GetModuleDescriptions();
		}
		
		private void ShowCriticalUpdateMessage(string newVersion, string criticalUpdateAddress, Form1 mainForm)
		{
			// An empty version means the check found nothing usable, so no notice appears.
			if (string.IsNullOrEmpty(newVersion))
			{
				return;
			}

			// The resource text is formatted with the version and the folder address. Clicking its
			// link starts the update, and closing the notice raises the updates status panel
			// event.
			var n = mainForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
				string.Format(Resources.String666, newVersion, criticalUpdateAddress), this), true, OwenSystemImages.Information);
			n.Content.HyperLinkClick += (o, args) => OnRunUpdate(args.Url, mainForm);
			n.Closed += OnNotifyClosed;
		}
		
		private void ShowNewReleaseMessage(string newVersion, string newReleaseAddress, IFormView mainForm)
		{
			if (string.IsNullOrEmpty(newVersion))
			{
				return;
			}

			var n = mainForm.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle,
				string.Format(Resources.String665, newVersion, newReleaseAddress), this), true, OwenSystemImages.Information);

			n.Content.HyperLinkClick += (o, args) => OnRunUpdate(args.Url, mainForm);
			n.Closed += OnNotifyClosed;
		}

		/// <summary>
		/// A notice can close after the window's controls are disposed, so ObjectDisposedException
		/// is ignored and closing never throws.
		/// </summary>
		private void OnNotifyClosed(object sender, EventArgs eventArgs)
		{
			try
			{
				FireUpdatesStatusPanelShowing();
			}
			catch (ObjectDisposedException) { }
		}

		internal string GetMajorMinorVersion()
		{
			var version = Assembly.GetExecutingAssembly().GetName().Version;
			return $"{version.Major}.{version.Minor}";
		}

		private void OnRunUpdate(string address, IFormView mainForm)
		{
			try
			{
				// The main window closes only when the user confirmed and the updater process was
				// started.
				if (RunUpdate(address))
				{
					mainForm.Window.Close();
				}
			}
			catch (System.ComponentModel.Win32Exception)
			{
				_view.SetExclamationMessage(Resources.String332);
			}
		}

		internal bool RunUpdate(string address)
		{
			// Only a No answer cancels; any other result goes on to start the updater.
			if(MessageBoxEx.Show(Resources.String408, Brand.Current.AppTitle,
			   MessageBoxButtons.YesNo, OwenSystemImages.Information, _view.Window, null) ==
			   DialogResult.No)
				return false;

			// Double quotes are percent-encoded so the address cannot end its quoted argument
			// early.
			var safeAddress = address?.Replace("\"", "%22");

			// The arguments are the current process id, the quoted address and the UI culture
			// name, for example 1234 "addr" en-US.
			var startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe"),
				Process.GetCurrentProcess().Id + " \"" + safeAddress + "\" " + Thread.CurrentThread.CurrentCulture.Name)
				{
					UseShellExecute = true,
					Verb = "runas",
				};

			// The process handle is released at once; the updater keeps running on its own.
			using var runUpdateProcess = Process.Start(startInfo);
			return true;
		}
		
		internal Task<string> CheckApplicationNewVersionAsync(string address)
		{
			// Builds a loader for the given folder that uses the user's application data path.
			var updater = new LoaderOfUpdates(address, Application.UserAppDataPath);

			// Fetches config.cfg, analyses it on the same thread that finished the fetch, and then
			// picks a version on the presenter's scheduler.
			return updater.OpenFileAsync("config.cfg")
				.ContinueWith(t => updater.AnalyzeConfigFile(t.Result), TaskContinuationOptions.ExecuteSynchronously)
				.ContinueWith(t =>
					{
						// Rethrows a failure from the fetch or the analysis, so the returned task
						// faults and the OnlyOnRanToCompletion continuations in CheckUpdates skip
						// their notices.
						t.ThrowIfHasException();
						
						try
						{
							// Takes the single executable entry whose check is not disabled and
							// returns its version, or an empty string when there is none. More
							// than one such entry makes SingleOrDefault throw, which faults the
							// task.
							return updater.GetExecutableParameters().SingleOrDefault(item => !item.CheckDisabled)?.Version ?? 
								   string.Empty;	
						}
						catch (FormatException)
						{
							// An unparsable entry returns an empty version, which the notice
							// methods treat as nothing to show.
							return string.Empty;
						}
					}, _currentTaskScheduler);
		}
	}
}
