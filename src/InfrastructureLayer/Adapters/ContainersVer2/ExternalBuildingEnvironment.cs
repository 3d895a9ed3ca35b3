/*
 * Writes the compiled user program to the controller through a modal programming dialog.
 * WriteUserProgram shows the dialog and returns a task, and the dialog's load event starts
 * OnViewLoad. OnViewLoad wires compilation and CRC event handlers, runs the write and reports any
 * failure to the message adapter. It then closes the dialog and completes the task, whose result
 * is true only when the write finished without an exception. The repositories held in fields are
 * combined into new container and build services on every write.
 */
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.Events;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using IMessageAdapter = ProgramRelayFBD.ApplicationLayer.IMessageAdapter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public sealed class ExternalBuildingEnvironment : IBuildEnvironment
	{
		private readonly IWriteCurrentProgramService _writeCurrentProgram;
		private readonly IFormView _mainView;
		private readonly GenerateContainerInstancesService _generateContainerInstances;
		private readonly IMappingParameterRepository _networkVariableToParameterDataRepository;
		private readonly IAdditionalFileRecordRepository _additionalFileRecordRepository;
		private readonly IUpdateLinkNodesService _updateLinkNodesService;
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
		private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
		private readonly IContainerTemplateRepository _containerTemplateRepository;

		internal ExternalBuildingEnvironment(
			IWriteCurrentProgramService writeCurrentProgram,
			IFormView mainView,
			GenerateContainerInstancesService generateContainerInstances,
			IMappingParameterRepository networkVariableToParameterDataRepository,
			IAdditionalFileRecordRepository additionalFileRecordRepository,
			IUpdateLinkNodesService updateLinkNodesService,
			IProjectSettingsModelRepository projectSettingsModelRepo,
			IDeviceDescriptionRepository deviceDescriptionRepository,
			IContainerTemplateRepository containerTemplateRepository)
		{
			_writeCurrentProgram = writeCurrentProgram ?? throw new ArgumentNullException(nameof(writeCurrentProgram));
			_mainView = mainView;
			_generateContainerInstances = generateContainerInstances;
			_networkVariableToParameterDataRepository = networkVariableToParameterDataRepository;
			_additionalFileRecordRepository = additionalFileRecordRepository;
			_updateLinkNodesService = updateLinkNodesService;
			_projectSettingsModelRepo = projectSettingsModelRepo;
			_deviceDescriptionRepository = deviceDescriptionRepository;
			_containerTemplateRepository = containerTemplateRepository;
		}

		public Task<bool> WriteUserProgram(BaseCompiler compiler,
			IProgrammingController programmingController,
			IProgrammingView programmingView,
			DeviceDescription deviceDescription,
			IEnumerable<IConfigurationParameters> configurationParameters,
			IMessageStreamOut messenger)
		{
			if (programmingView == null)
			{
				throw new ArgumentNullException(nameof(programmingView));
			}
			// The messenger must be an IMessageAdapter, because OnViewLoad writes both plain
			// messages and exceptions through it; any other type throws ArgumentException.
			if (!(messenger is IMessageAdapter messageAdapter))
			{
				throw new ArgumentException(nameof(messenger));
			}
			// The completion source ties the returned task to the outcome of OnViewLoad, which
			// runs later from the dialog's load event.
			var taskSource = new TaskCompletionSource<bool>();

			programmingView.SubscribeToLoadEvent((_, _) => { OnViewLoad(programmingView, compiler, messageAdapter, taskSource); });
			// ShowDialog is modal, so this call returns only after the view has been closed.
			programmingView.ShowDialog(_mainView.Window);

			return taskSource.Task;
		}

		private async void OnViewLoad(IProgrammingView view, BaseCompiler compiler, IMessageAdapter messenger,
			TaskCompletionSource<bool> taskCompletionSource)
		{
			// Stays No unless the write completes, so any caught failure ends with a false task
			// result.
			var dialogResult = DialogResult.No;
			try
			{
				// A new container repository is created for each write and shared by the build
				// service and both event handlers.
				var containerRepository = new ContainerRepository(_containerTemplateRepository,
					new InfrastructureLayer.ContainersVer2.DescriptionItemFileRepository(), _deviceDescriptionRepository);
				var buildCompilerFilesService = new BuildCompilerFilesService(_generateContainerInstances,
					_additionalFileRecordRepository, _updateLinkNodesService, _deviceDescriptionRepository, containerRepository);
				var remoteSlaveDeviceModelRepository = new RemoteSlaveDeviceModelRepository(_projectSettingsModelRepo);
				var compilationCompletedEventHandler = new CompilationCompletedEventHandler(buildCompilerFilesService,
					_additionalFileRecordRepository, new Details.WriteToFileService(), remoteSlaveDeviceModelRepository, compiler,
					_networkVariableToParameterDataRepository, _deviceDescriptionRepository, containerRepository);
				var programCrcCalculatedEventHandler = new ProgramCrcCalculatedEventHandler(containerRepository,
					new FindDescriptorSectionService(), _deviceDescriptionRepository);
				// Both handlers are registered only for the duration of the write; the combined
				// registration is disposed on leaving the using block, even if WriteProgramAsync
				// throws.
				using (DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(compilationCompletedEventHandler.Handle)
					.Union(DomainEvents.RegisterHandler<ProgramCrcCalculatedEvent>(programCrcCalculatedEventHandler.Handle)))
				{
					await _writeCurrentProgram.WriteProgramAsync(compiler, view).WithAggregatedExceptions();
				}
				dialogResult = DialogResult.Yes;
			}
			catch (AggregateException ex)
			{
				// Flattening and taking the base exception finds the innermost cause, which the
				// switch then classifies.
				var exception = ex.Flatten().GetBaseException();
				switch (exception)
				{
					//когда пользователь отменил компиляцию или в случае отмены поступления запроса начала процесса записи программы в
					//контроллер (встроенное в состав стенд-сервера Модбас-приложение штатно аварийно завершилось по причине отмены)
					case OperationCanceledException _:
						messenger.WriteMessage(Resources.UserProgramLoadingWasCanceled);
						break;
					// CompilerExceptionHandler shows the compiler errors against the main view,
					// and then the messenger asks for them to be removed.
					case CompilerException flatten:
						new CompilerExceptionHandler(_mainView).Handle(flatten, compiler);
						messenger.WriteMessage(Resources.ST_RemoveCompilerErrorsBeforeWriting);
						break;
					// Offline and Modbus failures report only their message, without exception
					// details.
					case DeviceOfflineException _:
					case ModbusException _:
						messenger.WriteMessage(exception.Message);
						break;
					default:
						messenger.WriteMessage(exception, exception.Message);
						break;
				}
			}
			finally
			{
				//! Обработчик CompilationCompletedEvent закончит свою работу до Комплиты, т.к. эта функция async void
				view.Close(dialogResult);
				// TrySetResult does not throw if the task was already completed.
				taskCompletionSource.TrySetResult(dialogResult == DialogResult.Yes);
			}
		}
	}
}
