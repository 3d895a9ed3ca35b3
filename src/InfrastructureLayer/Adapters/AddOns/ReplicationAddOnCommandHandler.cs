using System;
using System.ComponentModel.Composition;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.AddOns;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using CommandProcessor;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.CommandResults;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;

using ApplicationLayer.ContainersVer2;
using ApplicationLayer.ContainersVer2.AddOns;
using ApplicationLayer.ST;
using ApplicationLayer.ProjectSession;
using DomainLayer;
using DomainLayer.ContainersVer2.Model;
using DomainLayer.FirmwareAggregate;
using Owen.ProgrammableRelay;
using ApplicationLayer.AddOns;
using ST;
using System.Linq;
using System.Threading.Tasks;
using DomainLayer.ST;
using ProgramRelayFBD.Helper;

/// <summary>
/// Обработчик команд сборки и записи для контейнероа Ver.2.
/// </summary>
[Export("ReplicationAddOn", typeof(ICommandProcessor))]
public sealed class ReplicationAddOnCommandHandler : BaseCommandProcessor
{
    private readonly IGetFirmwareService _getFirmwareService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IFormView _mainView;
    private readonly ExternalBuildingEnvironmentFactory _externalBuildingEnvironmentFactory;
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
    private readonly IFunctionRepository _stFunctionRepo;
    private readonly IReadDevicePacketFileService _readDevicePacketFile;
    private readonly ICommandProcessor _stContextProcessor;
    private readonly IRunProgramBuilderFile _runProgramBuilderFile;

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="ReplicationAddOnCommandHandler" />.
    /// </summary>
    /// <param name="getFirmwareService">Служба для получения прошивки.</param>
    /// <param name="eventAggregator">Посредник событий.</param>
    /// <param name="mainView">Хост формы ПР-а.</param>
    /// <param name="externalBuildingEnvironmentFactory">Фабрика создаёт объект предоставляющий комплект файлов для исполнения на ВМ реле.</param>
    /// <param name="mappingParameterRepository">Репозиторий для добавления параметров сопоставления на точку входа.</param>
    /// <param name="projectSettingsModelRepository">Репозиторий сопоставлений модулей и их переменных.</param>
    /// <param name="stFunctionRepo">Репозиторий определения функций на языке ST.</param>
    /// <param name="readDevicePacketFile">Сервис для чтения пакетных файлов с управления реле.</param> 
    /// <param name="stCommandProcessor">Обработчик команд для входящих в состав проекта функций, описанных на языке ST.</param>
    /// <param name="runProgramBuilderFile">Фабрика для конфигурирования загружаемого на реле файлового образа исполняемой программы.</param>
    /// <param name="next">Следующий в цепочке обработчик команд.</param>
    public ReplicationAddOnCommandHandler(IGetFirmwareService getFirmwareService,
                                          IEventAggregator eventAggregator,
                                          IFormView mainView,
                                          ExternalBuildingEnvironmentFactory externalBuildingEnvironmentFactory,
                                          IMappingParameterRepository mappingParameterRepository,
                                          IProjectSettingsModelRepository projectSettingsModelRepository,
                                          IFunctionRepository stFunctionRepo,
                                          IReadDevicePacketFileService readDevicePacketFile,
                                          ICommandProcessor stCommandProcessor,
                                          IRunProgramBuilderFile runProgramBuilderFile,
                                          BaseCommandProcessor next = null) : base(next)
    {
        _getFirmwareService = getFirmwareService;
        _eventAggregator = eventAggregator;
        _mainView = mainView;
        _externalBuildingEnvironmentFactory = externalBuildingEnvironmentFactory;
        _mappingParameterRepository = mappingParameterRepository;
        _projectSettingsModelRepository = projectSettingsModelRepository;
        _stFunctionRepo = stFunctionRepo;
        _readDevicePacketFile = readDevicePacketFile ?? throw new ArgumentNullException(nameof(readDevicePacketFile));
        _stContextProcessor = stCommandProcessor;
        _runProgramBuilderFile = runProgramBuilderFile;
    }

    /// <summary>
    /// Обрабатывает переданную команду.
    /// </summary>
    /// <param name="command">Команда для обработки.</param>
    /// <returns>Результат выполнения команды.</returns>
    /// <exception cref="UnhandledCommandException">Выбрасывается в случаях, когда переданная команда не обрабатывается данным обработчиком и следующий обработчик отсутствует для обработки этой команды.</exception>
    protected override CommandResult HandleCommand(Command command)
    {
        return command switch
        {
            BuildProjectCommand => HandleBuildProjectCommand(),
            GetProjectSettingsCommand => HandleGetProjectSettingsCommand(),
            _ => throw new UnhandledCommandException(command)
        };
    }

    /// <summary>
    /// Gathers the device, loader and firmware data that the add-on needs to build and write the
    /// project.
    /// </summary>
    private CommandResult HandleGetProjectSettingsCommand()
    {
        // Получим конфигурацию главного устройства в проекте.
        var deviceDescription = _mainView.Presenter.GetDeviceDescription() ?? throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.DeviceDescriptionNotDefined);

        // Null means the device does not support a program key; true or false tells whether a key
        // file name is set.
        bool? hasProgramKey = (deviceDescription.CanSetKey) ? !string.IsNullOrEmpty(_mainView.Presenter.GetProgramKeyFileName()) : null;

        // Получим информацию о прошивке, определяющую способность записи системного приложения
        Firmware firmware = _getFirmwareService.GetByDeviceDescription(deviceDescription);

        // Возвращаем результат выполнения команды.
        return new GetProjectSettingsResultVer2(
            hasProgramKey,
            deviceDescription.LoaderDeviceVersion,
            deviceDescription.LoaderVersion,
            deviceDescription.Name,
            deviceDescription.Dev,
            firmware.Version.ToString(),
            firmware.Data,
            deviceDescription.DeviceFamily.VersionContainers,
            deviceDescription.CodePage);
    }

    /// <summary>
    /// Starts the build and write in the background and returns success at once; errors are
    /// reported later through the error stream, not through the command result.
    /// </summary>
    private CommandResult HandleBuildProjectCommand()
    {
        var programmingView = new ProgrammingViewProxy(_eventAggregator);
        var errorStreamOut = new NotifyOnError(_eventAggregator);

        var project = _mainView.GetProjectDocument();
         
        // Получаем фабрику компиляторов в контексте которой будем создавать компилятор.
        var compilerFactory = project.CompilerFactory;

        // The compiler is created for the main device from the current device configuration, not
        // from the stored device description.
        var mainDeviceDescription = _mainView.Presenter.CreateDevicesConfiguration().GetMainDeviceConfiguration().DeviceDescription;
        // Создаём компилятор.
        var compiler = compilerFactory.CreateCompiler((project.GetMainView() as DrawingView), mainDeviceDescription, true);
        
        var programmingController = new ProgrammingController(_eventAggregator);

        var buildEnvironment = CreateBuildEnvironment();
        var compiledFunctionRepo = new CompiledFunctionRepository();
        var compileAllFunctions = new CompileAllFunctionsService(_stContextProcessor);
        var stFunctionBuildingStartedEventHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, compiledFunctionRepo);

        // These handlers are registered before the compilation task starts, so the compilation
        // events raised during the build reach them.
        var subscriptions = DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent)
            .Union(DomainEvents.RegisterHandler<DomainLayer.Events.StFunctionBuildingStartedEvent>(stFunctionBuildingStartedEventHandler.Handle))
            .Union(DomainEvents.RegisterAsyncHandler<DomainLayer.Events.CompilationStartedEvent>(ev =>
            {
                // ST functions are compiled when the logic generator reports compilation start,
                // and the results go into the repository that the building-started handler reads.
                compileAllFunctions.Compile(ev.LogicGenerator, compiledFunctionRepo);
                return Task.FromResult(false);
            }));


        var task = _mainView.Presenter.RunCompilationTask(async () => await _mainView.Presenter.WriteUserProgramAsync(mainDeviceDescription, 
                                                     compiler, buildEnvironment, programmingController, programmingView, errorStreamOut));

        // Runs on the UI synchronization context, so this method must be called from the UI
        // thread. Flatten merges nested aggregate exceptions into one list.
        task.ContinueWith(t => errorStreamOut.WriteMessage(t.Exception!.Flatten()), default, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());

        // Disposes the handlers whether the task succeeds, fails or is cancelled, so handlers from
        // one build never receive events from a later one.
        task.ContinueWith(_ => subscriptions.Dispose(), TaskContinuationOptions.ExecuteSynchronously);

        return SuccessfulResult.Instance;
    }

    /// <summary>
    /// Runs when compilation completes and works out retain and RAM use from the variables, the
    /// extension modules and the Modbus master slaves, then spreads the RS-485 master requests.
    /// </summary>
    private Task HandleCompilationCompletedEvent(CompilationCompletedEvent ev)
    {
        // Расчитываем остаток памяти с учётом переменных.
        var variableInfoRepository = new ContainersVer2.VariableInfoRepository(new DomainLayer.VariableInfoRepository(ev.Variables));

        var calcSystemRetain = new CalculateSystemRetainUsage();
        // Retain and RAM are each counted first from variables and then from extension modules,
        // against the same program.
        calcSystemRetain.CalculateByVariables(variableInfoRepository, ev.Program, _mappingParameterRepository);
        calcSystemRetain.CalculateByExtensionModules(_projectSettingsModelRepository.GetDeviceExtensionModels().OfType<DeviceExtensionModel>(), ev.Program);

        var calcSystemRam = new CalculateSystemRamUsage();
        calcSystemRam.CalculateByVariables(variableInfoRepository, ev.Program, _mappingParameterRepository);
        calcSystemRam.CalculateByExtensionModules(_projectSettingsModelRepository.GetDeviceExtensionModels().OfType<DeviceExtensionModel>(), ev.Program);

        var repository = new RemoteSlaveDeviceModelRepository(_projectSettingsModelRepository);
        calcSystemRam.CalculateByMasterModbus(repository, ev.Program);

        // Распределение запросов мастера RS-485
        new CalculateRequestCountService(_mainView.Presenter.GetDeviceDescription()).Calculate(ev.Variables.OfType<RemoteNetworkVariableInfo>()
            .Select(item => item.VariableModel).OfType<RemoteVariableModel>());

        return Task.FromResult(false);
    }

    /// <summary>
    /// Container versions 0 and 1 use the presenter's built-in environment. Version 2 builds the
    /// file-set environment. Any other version is not supported.
    /// </summary>
    private IBuildEnvironment CreateBuildEnvironment()
    {
        var currentDeviceDescription = _mainView.Presenter.GetDeviceDescription();

        IBuildEnvironment CreateExternalBuildEnvironment()
        {
            // The same additional-file repository goes to both the write service and the
            // environment, so files recorded during the build are the ones written.
            var additionalFileRecordRepository = new AdditionalFileRecordRepository();
            var deviceSystemFileRepository = new DeviceSystemFileRepository(_readDevicePacketFile);
            var writeCurrentProgram = new ApplicationLayer.ContainersVer2.AddOns.WriteCurrentProgramService(currentDeviceDescription, _eventAggregator,
                additionalFileRecordRepository, deviceSystemFileRepository, _runProgramBuilderFile);
            return _externalBuildingEnvironmentFactory.Create(writeCurrentProgram, additionalFileRecordRepository);
        }

        return currentDeviceDescription.DeviceFamily.VersionContainers switch
        {
            0 or 1 => new DefaultBuildEnvironment(_mainView.Presenter),
            2 => CreateExternalBuildEnvironment(),
            _ => throw new NotSupportedException()
        };
    }
}
