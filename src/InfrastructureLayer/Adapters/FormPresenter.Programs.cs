/*
 * Handles project-level actions for the main form presenter: switching the active document,
 * building property views for dynamic elements, showing function usages, updating status-panel
 * indicators after compilation, and writing the user program to the device. Most methods build
 * their services on the spot from the presenter's shared fields, chiefly
 * _currentDeviceDescription, _view and _projectSettingsModelRepo. Any step that talks to a device
 * first stops device polling through _pollDeviceService and restarts it in a finally block, so
 * polling resumes even when the step fails. Programming goes in this order: check the connected
 * device, save documents, update firmware on each configured device, then compile and write inside
 * a programming form.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using static Owen.General.DomainEvents;
using ProgramRelayFBD.Helper;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ST;
using NDrawingDocument = Nevron.Diagram.NDrawingDocument;
using Owen.General;
using Owen.General.Interfaces;
using System.IO.Ports;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.PresentationLayer;
using Owen.Compiling;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	public sealed partial class FormPresenter
	{
		/// <summary>
		/// Removes the macro templates from the form first, then asks the current device's target
		/// to clean up its deployment; if GetDeviceTarget returns null, the cleanup is skipped.
		/// </summary>
		public void FinishWorkOnProject()
		{
			// удаляем все макросы с формы
			RemoveAllMacroTemplates();

			GetDeviceTarget(_currentDeviceDescription.Dev)?.CleanupDeployment();
		}

		private static HomePage GetHomePage(DeviceDescription deviceDescription)
		{
			// Parses the description's HomePage text into the enum. A null or unrecognised value
			// falls back to HomePage.ProjectScheme.
			return Enum.TryParse(deviceDescription.HomePage, out HomePage homePage) ? homePage : HomePage.ProjectScheme;
		}

		public IDeviceExtensionEventsHandler GetDeviceExtensionEventsHandler()
		{
			// Builds a new handler on each call, sharing this presenter's repositories, event
			// aggregator and view.
			return new DeviceExtensionEventsHandler(_deviceModuleTargetRepository, _eventAggregator, new RemoveDeviceExtensionService(), _view, _projectSettingsModelRepo);
		}

		/// <summary>
		/// Adds the inputs and outputs of an extension module to the project document, using the
		/// module's description and the current device description.
		/// </summary>
		public void AddDeviceModuleElements(IDeviceModuleModelInfo moduleInfo, DeviceDescription moduleDescription)
		{
			// A missing module description throws here, and the message names the module's
			// HardwareDev, before the document is touched.
			if (moduleDescription == null)
				throw new InvalidOperationException(
					string.Format(Owen.ExternalInterfaces.Properties.Resources.ModuleDescriptionNotFound, moduleInfo.HardwareDev));

			DrawingDocument doc = _view.GetProjectDocument();
			DeviceModulesInOutFactory inOutFactory =
				new DeviceModulesInOutFactory(moduleDescription, moduleInfo, _containerTemplateRepository,
					_descriptionItemRepository, _currentDeviceDescription, _projectSettingsModelRepo);
			// The document's history service is paused while the factory creates the inputs and
			// outputs, and resumed right after.
			var historyService = ((NDocument)doc).GetServiceOfType(typeof(HistoryManager)) as INService;
			historyService.Pause();
			inOutFactory.CreateInputsOutputs(doc);
			historyService.Resume();
		}

		#region Active document changing logic

		/// <summary>
		/// Moves the presenter from the old active view to the newly activated panel, then tells
		/// the main form state about the change.
		/// </summary>
		internal void OnActiveDocumentChanged(IViewPanel activedPanel, LibraryPresenter libraryPresenter)
		{
			// The old view is notified before CurrentDocumentView is replaced, because afterwards
			// it can no longer be reached.
			if (CurrentDocumentView is IActivatedView deactivatedDoc)
				deactivatedDoc.OnDeactivatedView();

			// A failure to set up the library is shown to the user but does not stop the switch to
			// the new view.
			try
			{
				libraryPresenter.InitializeLibrary(activedPanel.GetMainView());
			}
			catch (Exception e)
			{
				ShowErrorMessageWithDetails(e, null);
			}

			IDocumentContainer mainView = activedPanel.GetMainView();
			CurrentDocumentView = mainView;
			DrawingDocument doc = mainView.Document as DrawingDocument;
			// Only drawing documents carry variable managers; for any other document the variable
			// panel is reset so that it does not keep showing the previous document's managers.
			if (doc != null)
				SetManagersToVariablePanel(new[] { doc.ManagerInfoVariables, });
			else
				ResetManagersToVariablePanel();

			if (mainView is IActivatedView activedDoc)
				activedDoc.OnActivatedView();
			
			MainFormState.OnActiveViewChanged(_view);
		}

		#endregion

		/// <summary>
		/// Builds a status-bar progress bar with a tooltip caption and a fixed footer. The single
		/// space given as Text keeps the text area shown.
		/// </summary>
		internal ProgressBarColor CreateProgressBarColor(string caption, int width,
			Action<Control> mouseMoveAction)
		{
			var progressBar = new ProgressBarColor
			{
				AutoSize = false,
				Margin = new Padding(0),
				Width = width,
				Dock = DockStyle.Fill,
				Properties = { Text = " ", ShowText = true, },
				TooltipInfo =
				{
					CaptionText = caption,
					CaptionImage = Resources.Information_16,
					FooterText = Resources.String293,
					FooterImage = Resources.Attach_16
				}
			};
			// The callback receives the progress bar itself as the control, not the event sender.
			progressBar.MouseMove += ((_, _) => mouseMoveAction.Invoke(progressBar));
			return progressBar;
		}

		/// <summary>
		/// Same as CreateProgressBarColor but without a footer or a mouse-move callback.
		/// </summary>
		internal ProgressBarColor CreateProgressBarColorWithoutFooter(string caption, int width)
		{
			return new ProgressBarColor
			{
				Width = width,
				AutoSize = false, 
				Margin = new Padding(0), 
				Dock = DockStyle.Fill,
				Properties = { Text = " ", ShowText = true, },
				TooltipInfo =
				{
					CaptionText = caption,
					CaptionImage = Resources.Information_16,
				}
			};
		}

		/// <summary>
		/// The command's tag always marks its panel as a Ram status panel, whatever the text.
		/// </summary>
		internal NCommand CreateProgressBasColorCommand(string text, Control panel)
		{
			return new NCommand
			{
				Properties =
				{
					Text = text,
					CloseMenuOnClick = false,
					Tag = new StatusPanelState(panel, TypeStatusPanel.Ram),
				}
			};
		}

		/// <summary>
		/// Combines the stored device passwords, a password factory bound to the view's device, and
		/// Modbus file writing for the current description.
		/// </summary>
		internal CheckDevicePasswordService CreateCheckDevicePasswordService()
		{
			return new CheckDevicePasswordService(_devicesPasswordRepository, new DevicePasswordFactory(_view.Device, this), new WriteFileByModbusService(_currentDeviceDescription));
		}

		#region Device stream work
		public Task BeginDiscoveringDevices(Action<DeviceDescription> successCallback = null)
		{
			return _pollDeviceService.StartPollingDevices(successCallback);
		}

		public Task EndDiscoveringDevices()
		{
			return _pollDeviceService.StopPollingDevices();
		}
		#endregion

		/// <summary>
		/// Polling is stopped before the information service reads from the device, and restarted
		/// in finally, so it resumes even if showView throws.
		/// </summary>
		internal async Task ShowDeviceInformation(
			DeviceDescription connectedDescription,
			Device device,
			Action<InformationPresenter> showView)
		{
			await EndDiscoveringDevices();

			IReadDeviceInformationService service = DeviceInformationReaderServiceFactory.CreateByConnectedDescription(
				connectedDescription,
				_view.GetProjectDocument(),
				_projectSettingsModelRepo,
				_deviceTargetRepo,
				device);

			var presenter = new InformationPresenter(_view, service);
			try
			{
				showView(presenter);
			}
			finally
			{
				await BeginDiscoveringDevices();
			}
		}

		/// <summary>
		/// Any exception thrown while creating the function is reported in a details dialog instead
		/// of being passed up.
		/// </summary>
		public void CreateStFunction()
		{
			try
			{
				new CreateStFunctionService(_stContextProcessor, _stFunctionRepository, this).Create();
			}
			catch (Exception e)
			{
				ShowErrorMessageWithDetails(e, null);
			}
		}

		/// <summary>
		/// Returns the element's own property object unless it is a dynamic container property. In
		/// that case it builds a ParametersViewModel whose descriptors come from the selection
		/// service.
		/// </summary>
		public object SelectElement(ISelectableElement element)
		{
			var property = element.GetSelectableElementProperty();
			
			if (property is not IDynamicContainerProperty containerProperty)
				return property;

			// The repositories and services below are created fresh for each selection and shared
			// by the descriptors built for that selection.
			var deviceDescriptionRepo = new DeviceDescriptionRepository(_currentDeviceDescription, _projectSettingsModelRepo);
			var containersSettingsRepo = new ContainerChangeModelRepository(_projectSettingsModelRepo);
			var findDescriptorService = new Owen.DeviceContainersVer2.FindDescriptorSectionService();

			var selectService =
				new SelectDynamicElementService(findDescriptorService, _containerTemplateRepository,
					new FindParameterPropertyService(new Owen.DeviceContainersVer2.FindPropertySectionService()),
					new TypeConverterProvider(), containersSettingsRepo, deviceDescriptionRepo, _projectSettingsModelRepo);

			IAnalyzeContainerChangesService analyzeContainerChangesService =
				new AnalyzeContainerChangesService(containersSettingsRepo, _containerTemplateRepository, deviceDescriptionRepo, findDescriptorService);

			ISaveContainerStoreModelsService saveContainerStoreModelsService =
				new SaveContainerStoreModelsService(containersSettingsRepo,
					new LinkerDescriptionItemRepository(_descriptionItemRepository, _currentDeviceDescription.DeviceFamily as ContainersVer2System),
					_containerTemplateRepository, new DomainLayer.ContainersVer2.Services.FindNodeIndexService(), new DomainLayer.ContainersVer2.Services.FindNodeValueService(), deviceDescriptionRepo);

			IEnumerable<DynamicPropertyData> data = null;
			// Only InvalidOperationException is caught and shown as a message box. Other
			// exceptions pass to the caller.
			try
			{
				data = selectService.Select(containerProperty, _currentDeviceDescription.CodePage, element);
			}
			catch (InvalidOperationException e)
			{
				ShowMessage(e.Message, MessageBoxButtons.OK, OwenSystemImages.Error, null, null);
			}

			// If selection threw, data stays null, so propertyDescriptors is null too. The Select
			// is lazy, so descriptors and their change handlers, with the cast of element to
			// IDynamicElement, are built only when the sequence is enumerated.
			IEnumerable<ParameterPropertyDescriptor> propertyDescriptors = 
				data?.Select(dynamicPropertyData =>
				new ParameterPropertyDescriptor(dynamicPropertyData.ParameterModel,
					new Attribute[]
					{
						new DisplayNameAttribute(dynamicPropertyData.DisplayName), new CategoryAttribute(dynamicPropertyData.CatalogName),
						new DescriptionAttribute(dynamicPropertyData.Description),
						dynamicPropertyData.IsReadOnly ? ReadOnlyAttribute.Yes : ReadOnlyAttribute.No
					},
					dynamicPropertyData.DisplayTypeConverter, dynamicPropertyData.ValueTypeConverter, dynamicPropertyData.ParameterType,
					dynamicPropertyData.MinValue, dynamicPropertyData.MaxValue, this,
					new ParameterValueChangedHandler(dynamicPropertyData.DeviceInstanceUId, analyzeContainerChangesService,
						dynamicPropertyData.ContainerName, saveContainerStoreModelsService, dynamicPropertyData.Command, this,
						(IDynamicElement)element, dynamicPropertyData.InputOutputDescription)));
			
			// This type check runs after selection, so a property that fails it has already gone
			// through the selection service before NotSupportedException is thrown.
			if (containerProperty is not IDynamicElementProperties dynamicProperties)
				throw new NotSupportedException();

			return new ParametersViewModel(propertyDescriptors, dynamicProperties);
		}

		/// <summary>
		/// Finds the places where an ST function is used and shows them in the usages panel.
		/// Refresh and release commands are bound to the same function id.
		/// </summary>
		public void ShowStFunctionUsages(Guid stFunctionUId, IShowUsagesPanel showUsagesPanel)
		{
			var findFunctionService = new FindFunctionUsagesService(_stContextProcessor, this, _stFunctionRepository);

			var showFunctionService = new ShowFunctionUsagesService(findFunctionService, _stFunctionRepository);

			var releaseFunction = new ReleaseFunctionUsagesCommand(stFunctionUId, _stContextProcessor);

			try
			{
				var refreshFunctionService =
					new RefreshFunctionUsagesCommand(findFunctionService, stFunctionUId, _view.GetProjectDocument(),
						_stFunctionRepository, _stContextProcessor);

				var presenter = new UsagesPanelPresenter(_view, showUsagesPanel, refreshFunctionService, this,
					new ContextCommandFactory(_view), releaseFunction);
			
				// Errors from building the refresh command, the panel presenter or the search are
				// shown in a details dialog.
				showFunctionService.ShowByUniqueId(stFunctionUId, _view.GetProjectDocument(), presenter);
			}
			catch (Exception e)
			{
				ShowErrorMessageWithDetails(e, null);
			}
		}

		/// <summary>
		/// Replaces the current device description with the deployed target's description before
		/// ProjectDeviceDescriptionChanged is raised, so subscribers read the new one, then
		/// reinitialises the indicators for it.
		/// </summary>
		public void Handle(DeviceTargetWasDeployedEvent ev)
		{
			_currentDeviceDescription = ev.Target.GetDeviceDescription();
			ProjectDeviceDescriptionChanged?.Invoke(this, EventArgs.Empty);

			_statusPanelIndicatorsPresenter.InitializeIndicators(_currentDeviceDescription);
		}

		#region Indicators logic

		private void ResetDeviceSettings()
		{
			_projectSettingsModelRepo.Clear();			
		}

		/// <summary>
		/// Wraps the compiled variables in a repository, accounts retain memory for the variables
		/// and for the project's device extension models, then reports the generator's
		/// ReservedSystemRetain to the status panel.
		/// </summary>
		private void CalculateSystemRetainSizeUsed(CompilationCompletedEvent ev)
		{
			var calculateSystemRetain = new CalculateSystemRetainUsage();
			var variableRepo = new ContainersVer2.VariableInfoRepository(new DomainLayer.VariableInfoRepository(ev.Variables));
			calculateSystemRetain.CalculateByVariables(variableRepo, ev.Program, _mappingParameterRepository);
			calculateSystemRetain.CalculateByExtensionModules(_projectSettingsModelRepo.GetDeviceExtensionModels().OfType<DeviceExtensionModel>(), ev.Program);

			_statusPanelIndicatorsPresenter.UpdateSystemRetainValueUsed(ev.Program.Generator.ReservedSystemRetain);
		}

		/// <summary>
		/// Like the retain calculation, but also accounts RAM for the remote slave devices of the
		/// master Modbus settings before reporting ReservedSystemRam.
		/// </summary>
		private void CalculateSystemRamSizeUsed(CompilationCompletedEvent ev)
		{
			var calculateSystemRam = new CalculateSystemRamUsage();
			var variableRepo = new ContainersVer2.VariableInfoRepository(new DomainLayer.VariableInfoRepository(ev.Variables));
			calculateSystemRam.CalculateByVariables(variableRepo, ev.Program, _mappingParameterRepository);
			calculateSystemRam.CalculateByExtensionModules(_projectSettingsModelRepo.GetDeviceExtensionModels().OfType<DeviceExtensionModel>(), ev.Program);
			var slavesRepo = new RemoteSlaveDeviceModelRepository(_projectSettingsModelRepo);
			calculateSystemRam.CalculateByMasterModbus(slavesRepo, ev.Program);

			_statusPanelIndicatorsPresenter.UpdateSystemRamValueUsed(ev.Program.Generator.ReservedSystemRam);
		}

		private void CalculateMasterRequestCount(CompilationCompletedEvent ev)
		{
			// Only remote network variables whose model is a RemoteVariableModel are passed to the
			// request-count calculation.
			var calculateService = new CalculateRequestCountService(_currentDeviceDescription);
			calculateService.Calculate(ev.Variables.OfType<Helper.RemoteNetworkVariableInfo>()
					.Select(item => item.VariableModel).OfType<RemoteVariableModel>());
		}
		#endregion

		private ManagerVariablesPresenter CreateManagerVariablesPresenter(IEnumerable<IVariablesTablePage> pages, BaseVariableInfo currentVariableInfo,
			string textNullablePage, IVariableManager variableManager, ExtensionPanelPresenter extensionPanelPresenter)
		{
			// The network-variable extension panel is shown only when the current device supports
			// mapping parameters.
			ISpecification<DeviceDescription> specification = MappingParameterSupportSpecification.Instance;
			return new ManagerVariablesPresenter(pages, currentVariableInfo,
					textNullablePage, _mappingParameterRepository, variableManager, extensionPanelPresenter)
			{
				NetworkVariableExtensionPanelVisible = specification.IsSatisfied(_currentDeviceDescription),
			};
		}

		/// <summary>Registers the handler for the events of its kind until the returned remover is disposed.</summary>
		private static DomainEvents.DomainEventRegistrationRemover RegisterHandler<T>(IDomainEventHandler<T> handler) where T : DomainEvent
			=> DomainEvents.RegisterHandler<T>(handler.Handle);

		/// <summary>
		/// Overload for plain delegates, so lambdas can be registered without a handler class.
		/// </summary>
		private static DomainEvents.DomainEventRegistrationRemover RegisterHandler<T>(Action<T> handler) where T : DomainEvent
			=> DomainEvents.RegisterHandler(handler);

		/// <summary>
		/// Chooses the variable-change handlers by the device family's containers version.
		/// </summary>
		private IEnumerable<IDisposable> RegisterVariableChangeHandlers(DrawingDocument projectDocument)
		{
			// Versions 0 and 1 register two handlers and combine their removers. Version 2
			// registers only the mapping-parameter handler with the containers-aware change
			// service. Any other version throws NotSupportedException.
			switch (_currentDeviceDescription.DeviceFamily.VersionContainers)
			{
				case 0:
				case 1:
					return RegisterHandler(new VariableJalmenexLogicChangedEventHandler(this,
							new DefaultVariableChangedEventService(_view, _currentDeviceDescription, _containerTemplateRepository),
							projectDocument))
						.Union(RegisterHandler(new MappingParameterRepositoryChangedEventHandler(_mappingParameterRepository,
							new DefaultVariableChangedEventService(_view, _currentDeviceDescription, _containerTemplateRepository))));
				case 2:
					return RegisterHandler(new MappingParameterRepositoryChangedEventHandler(_mappingParameterRepository,
							new ContainersVariableChangedEventService(_view, _currentDeviceDescription, _containerTemplateRepository, _projectSettingsModelRepo)));
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Runs the indicator updates one after another on the calling thread, then returns a task
		/// that has already completed.
		/// </summary>
		private Task HandleCompilationCompletedEvent(CompilationCompletedEvent ev)
		{
			CalculateSystemRetainSizeUsed(ev);
			CalculateSystemRamSizeUsed(ev);
			_statusPanelIndicatorsPresenter.UpdateVisualizationValueUsed(ev.Program.Generator.ReservedVisualizationRam);
			CalculateMasterRequestCount(ev);
			return Task.FromResult(false);
		}

		#region WriteProgram logic
		
		/// <summary>
		/// Picks the build environment by containers version: 0 or 1 gives DefaultBuildEnvironment,
		/// 2 asks the external factory, and any other version throws NotSupportedException.
		/// </summary>
		private IBuildEnvironment CreateBuildEnvironment()
		{
			// One file-record repository is shared by the write service and the external
			// environment, so both work on the same additional file records.
			AdditionalFileRecordRepository additionalFileRecordRepo = new AdditionalFileRecordRepository();

			// The local function runs only in the version-2 branch, so the write service and its
			// password service are built only there.
			IWriteCurrentProgramService CreateWriteCurrentProgramService()
			{
				return new WriteCurrentProgramService(
					_view.Device,
					_view.ConnectedDescription.DeviceFamily as ContainersVer2System,
					CreateCheckDevicePasswordService(), 
					new WriteFileByModbusService(_currentDeviceDescription),
					additionalFileRecordRepo, 
					_runProgramBuilderFile);
			}

			return _currentDeviceDescription.DeviceFamily.VersionContainers switch
			{
				0 or 1 => new DefaultBuildEnvironment(this),
				2 => _externalBuildingEnvironmentFactory.Create(CreateWriteCurrentProgramService(), additionalFileRecordRepo),
				_ => throw new NotSupportedException(),
			};
		}

		/// <summary>
		/// Entry point for writing the program. It checks that a device is connected and that it
		/// equals the project's device before any device I/O.
		/// </summary>
		private async Task StoreProgramToDeviceAsync(IMessageStreamOut messageStreamOut,
			IProgrammingController programmingController, Action successCallback = null, CancellationToken token = default)
		{
			if (programmingController == null)
				throw new ArgumentNullException(nameof(programmingController));

			DeviceDescription connectedDescription = _view.ConnectedDescription;

			if (connectedDescription == null)
			{
				// With no connected device, only a message is written and nothing else happens.
				messageStreamOut.WriteMessage(Resources.String32);
				return;
			}
			else if (!Equals(connectedDescription, _currentDeviceDescription))
			{
				// A device different from the project's gives a message naming the project device
				// first, then the connected device.
				messageStreamOut.WriteMessage(string.Format(Resources.ConnectedDeviceNotEqualsProjectDevice,
					_currentDeviceDescription.Name, connectedDescription.Name));
				return;
			}

			// Polling is stopped so the programming sequence alone talks to the device; finally
			// restarts it whether writing succeeds, returns early or throws.
			await EndDiscoveringDevices().WithAggregatedExceptions();
			try
			{
				await StoreProgramWithFirmwareUpdateToDeviceAsync(messageStreamOut, programmingController, successCallback).WithAggregatedExceptions();
			}
			finally
			{
				_pollDeviceService.StartPollingDevices();	
			}
		}

		/// <summary>
		/// Saves documents, updates firmware on every device in the configuration, then compiles
		/// and writes the user program to the main device.
		/// </summary>
		private async Task StoreProgramWithFirmwareUpdateToDeviceAsync(IMessageStreamOut messageStreamOut,
			IProgrammingController programmingController, Action successCallback = null)
		{
			IDocumentContainer activeView = _view.GetActiveView();
			if (activeView == null)
				throw new ArgumentException(Resources.ActiveViewNotDefined);

			// Writing is refused while a macro document is active; a message is written and the
			// method returns.
			if (activeView.Document is ProgramRelayFBD.Macroes.Macro)
			{
				messageStreamOut.WriteMessage(Resources.String31);
				return;
			}

			((Control)activeView).Focus();

			// The MacroTemplateStoredEvent handler is registered only while the documents are
			// being saved and removed afterwards.
			using (RegisterAsyncHandler<MacroTemplateStoredEvent>(new MacroTemplateStoredEventHandler(_view.LibraryPresenter, _drawingDocumentRepo).Handle))
			{
				//Перед компиляцией сохраняем все элементы (HMI), где нет привязки (на сериализации не написано, что значит), иначе компиляция может свалиться
				await _serializationPresenter.SaveAllDocumentsButProject(messageStreamOut).WithAggregatedExceptions();
			}

			// Compiler factory, device configuration, main description and build environment are
			// gathered before any device is switched to.
			DrawingDocument project = _view.GetProjectDocument();
			ProgramRelayFBD.ApplicationLayer.ICompilerFactory compilerFactory = project.CompilerFactory;
			DevicesConfiguration devicesConfiguration = CreateDevicesConfiguration();

			DeviceDescription description = devicesConfiguration.GetMainDeviceConfiguration().DeviceDescription;

			IBuildEnvironment buildEnvironment = CreateBuildEnvironment();

			Device headDevice = _view.Device;
			// The head device picks the switching service that fits the main device description.
			BaseSwitchToEachDeviceService switchingService = headDevice.DetectSwitchingDeviceService(description);
			try
			{
				// For each configured device, the connection is opened and tested. If the main
				// device cannot be opened, the whole write stops. A secondary device that does not
				// answer is skipped. A device that answers must report the expected Dev, or the
				// write fails.
				foreach ((ConfigurationItem configurationItem, IDevice device, bool isMainDevice) in switchingService.SwitchToEachDevice(devicesConfiguration))
				{
					DeviceDescription deviceDescription = configurationItem.DeviceDescription;

					Parameter devParameter = device.Dev;
					bool connectionOpened = await device.OpenAndTestConnectionAsync(CancellationToken.None);
					if (!connectionOpened && isMainDevice)
					{
						return;
					}

					if (connectionOpened || isMainDevice)
					{
						//Обыкновенная проверка устройств со стороны схемотехника
						if (!string.Equals(deviceDescription.Dev, devParameter.Value, StringComparison.OrdinalIgnoreCase))
						{
							throw new InvalidOperationException(string.Format(Resources.DevicesAreNotTheSame, deviceDescription.Dev, devParameter.Value));
						}

						IFirmwareRepository firmwareRepository = CreateFirmwareRepository(deviceDescription.DeviceFamily, isMainDevice);
						IWriteFirmwareService writeFirmwareService = CreateWriteFirmwareService(device, deviceDescription, true);
						UpdateDeviceFirmwareService updateFirmwareService = new UpdateDeviceFirmwareService(firmwareRepository, writeFirmwareService, messageStreamOut);
						// A false result from the firmware update stops the write before
						// compilation.
						if (!await updateFirmwareService.UpdateWhenWriteUserProgram(device, deviceDescription, _showProgrammingViewService))
						{
							return;
						}
					}
				}
			}
			finally
			{
				// Switching back to the head device also runs on an early return or an exception,
				// so later steps and polling use the head device.
				switchingService.SwitchToHeadDevice();
			}

			// The cancellation source and programming form live only for this write and are
			// disposed after it.
			using (var cancellation = new CancellationTokenSource())
			using (var programmingView = new ProgrammingForm(cancellation))
			{
				var compiledFunctionRepo = new CompiledFunctionRepository();

				StFunctionBuildingStartedEventHandler startedHandler 
					= new StFunctionBuildingStartedEventHandler(_stFunctionRepository, compiledFunctionRepo);
				// Handlers for memory-size and compilation-completed events are registered before
				// the ST analysis starts and combined with it. The remover returned is disposed
				// when this block ends.
				using (var registrationRemover = StartToAnalizeStFunctionComponents(startedHandler, compiledFunctionRepo,
							RegisterHandler<MemorySizeUsedChangedEvent>(new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
							.Union(RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent))))
				{
					// The main device description is read again from the configuration just before
					// the compiler is created.
					description = devicesConfiguration.GetMainDeviceConfiguration().DeviceDescription;
					if (await WriteUserProgramAsync(
							 description,
							 compilerFactory.CreateCompiler(((NDocument)project).Views[0] as DrawingView, description, true),
							 buildEnvironment,
							 programmingController,
							 programmingView,
							 messageStreamOut))
					{
						// The success callback runs only when WriteUserProgramAsync reports
						// success.
						successCallback?.Invoke();
					}
				}
			}
		}

		/// <summary>
		/// Registers the handlers for simulating ST functions and returns one combined remover; the
		/// registrations stay active until the caller disposes it.
		/// </summary>
		private DomainEventRegistrationRemover StartToSimulateStFunctionComponents()
		{
			// The compiled-function repository is shared by both handlers: compilation-start
			// handling fills it, and each function element's simulation is set up with it.
			var compiledFunctionRepo = new CompiledFunctionRepository();
			var simulateStFunction =
				new SimulateFunctionElementService(_stFunctionRepository, _stContextProcessor);
			var analizeFunctionService = new AnalizeFunctionElementService(_stFunctionRepository);
			var compileAllFunctions = new CompileAllFunctionsService(_stContextProcessor);

			return RegisterHandler<StFunctionBuildingStartedEvent>(ev =>
				{
					simulateStFunction.Initialize(ev.Element, ev.Program, compiledFunctionRepo, analizeFunctionService);
				})
			.Union(RegisterAsyncHandler<CompilationStartedEvent>(ev =>
				{
					return HandleCompilationStartedEvent(ev, compileAllFunctions, compiledFunctionRepo);
				}));
		}	
		#endregion
	}
}
