/*
 * Builds the device-settings tree for a relay device. Parameter, password and, when the device can
 * set time, clock modules are loaded through MEF from the InputOutputModules directory, each
 * paired with its host. CreateNodeContainers turns them into root node containers and may add an
 * extension-slot root and a Modbus master container. GetTreeNodes then expands each container into
 * tree nodes from its model children. Module loading is deferred behind a Lazy until first needed.
 * The Modbus master node is attached only if CreateNodeContainers was fully enumerated before
 * GetTreeNodes, and DisposeModules releases event registrations gathered while loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.DeviceSettings
{
  /// <summary>
  /// Класс представляет "фабрику" по созданию составных компонентов модели устройства
  /// </summary>
  public class DeviceContainerComponentsProvider : IDeviceSettingComponentsProvider, IDeviceExtensionComponentsProvider, IEventHandlerSubscriber
  {
    #region Constants

    /// <summary>
    /// Module names are compared case-insensitively with the ModuleName metadata of the imported
    /// exports, and InOutModulePath is the relative directory scanned by the DirectoryCatalog.
    /// </summary>
    private const string PasswordModuleName = "PasswordView";
    private const string DateTimeModuleName = "RealTimeClockView";
    private const string InOutModulePath = "InputOutputModules";

    #endregion Constants

    #region Fields

    private readonly IParametersContainerModuleHost _parametersContainerModuleHost;
    private readonly IPasswordConteinerHost _passwordContainerHost;
    private readonly IDateTimeContainerHost _dateTimeContainerHost;
    private readonly ISelectVariableFromContainersService _selectVariableFromContainersService;
    private readonly IRemoteSlaveDevicesComponent _remoteVariablesComponent;
    private readonly IEventAggregator _eventAggregator;
    private readonly IUpdateRemoteVariableService _updateRemoteVariableService;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly FormPresenter _formPresenter;
    private readonly IGenerateContainerNameService _containerInstanceNameGenerator;
    private readonly IGenerateContainerParameterPathService _containerInstanceParameterPathGenerator;
    private readonly IParameterContainerHostFactory _parameterContainerHostFactory;
    /// <summary>
    /// Filled once on first access to Value, with the pairs in the order parameters, password, then
    /// clock when present; each pair is a loaded module and the host it was paired with.
    /// </summary>
    private readonly Lazy<IList<(IModule, IModuleHost)>> _lazyLoadedModules;

    /// <summary>
    /// Список LazyParameterViewModel
    /// </summary>
    [ImportMany]
    private List<Lazy<IModule, IExportMetadata>> _lazyParametersViewModules;

    /// <summary>
    /// Starts as the empty command so GetTreeNodes can execute it unconditionally; it is replaced
    /// only when CreateNodeContainers finds a Modbus master container description.
    /// </summary>
    private ICommand<ICollection<NTreeNode>> _insertMasterModbusNodeCommand;

    /// <summary>
    /// Gathered in LoadModule from modules that implement IEventRegistrationRemover and released in
    /// DisposeModules.
    /// </summary>
    private readonly List<IEventRegistrationRemover> _eventRegistrationRemovers;

    /// <summary>
    /// Maps each extension node container to its DeviceExtensionModel; filled by
    /// CreateModuleModelTreeNode and handed by reference to the swap service, comparer and command
    /// factory, so they all see the same entries.
    /// </summary>
    private readonly Dictionary<INodeContainer, IDeviceModuleModelInfo> _deviceExtensionDictionary = new();

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="passwordContainerHost">Хост контейнера паролей</param>
    /// <param name="parameterContainerHostFactory">Фабрика хоста(ей) контейнеров параметров</param>
    /// <param name="dateTimeContainerHost">Хост контейнера даты-времени</param>
    /// <param name="presenter">Презентер</param>
    /// <param name="selectVariableFromContainersService">Сервис выбора переменной из контейнеров</param>
    internal DeviceContainerComponentsProvider(
      IPasswordConteinerHost passwordContainerHost,
      FormPresenter presenter,
      IParameterContainerHostFactory parameterContainerHostFactory,
      IDateTimeContainerHost dateTimeContainerHost,
      ISelectVariableFromContainersService selectVariableFromContainersService,
      IRemoteSlaveDevicesComponent remoteVariablesComponent,
      IEventAggregator eventAggregator,
      IUpdateRemoteVariableService updateRemoteVariableService,
      IProjectSettingsModelRepository projectSettingsModelRepo)
    {
      // Checked first because the factory is used below to build the parameter container host.
      _parameterContainerHostFactory = parameterContainerHostFactory ?? throw new ArgumentNullException(nameof(parameterContainerHostFactory));
      // The lambda runs only on first access to Value, so it may call LoadModules even though that
      // reads _parametersContainerModuleHost, which is assigned further down.
      _lazyLoadedModules = new Lazy<IList<(IModule, IModuleHost)>>(() => LoadModules().ToList());

      _passwordContainerHost = passwordContainerHost ?? throw new ArgumentNullException(nameof(passwordContainerHost));
      _dateTimeContainerHost = dateTimeContainerHost ?? throw new ArgumentNullException(nameof(dateTimeContainerHost));
      _selectVariableFromContainersService = selectVariableFromContainersService ?? throw new ArgumentNullException(nameof(selectVariableFromContainersService));
      _remoteVariablesComponent = remoteVariablesComponent;
      _eventAggregator = eventAggregator;
      _updateRemoteVariableService = updateRemoteVariableService;
      _projectSettingsModelRepo = projectSettingsModelRepo;
      _formPresenter = presenter;

      _containerInstanceNameGenerator = new GenerateContainerInstanceNameService(projectSettingsModelRepo);
      _containerInstanceParameterPathGenerator = new GenerateContainerParameterPathService(projectSettingsModelRepo);
      // Both generators work from the same project settings repository; the host receives the
      // device description from the presenter.
      _parametersContainerModuleHost = _parameterContainerHostFactory.CreateParameterContainerHost(presenter.GetDeviceDescription(), _containerInstanceNameGenerator, _containerInstanceParameterPathGenerator, selectVariableFromContainersService);

      _insertMasterModbusNodeCommand = ActionCommand<ICollection<NTreeNode>>.Empty;
      _eventRegistrationRemovers = new List<IEventRegistrationRemover>();
    }

    #endregion Constructors

    #region IEventHandlerSubscriber Implements

    /// <summary>
    /// Зарегистрировать обработчики
    /// </summary>
    public IEnumerable<IDisposable> RegisterEventHandlers()
    {
      // Being an iterator, the handler is registered only when the caller enumerates the result;
      // the returned IDisposable is the caller's to dispose.
      yield return _eventAggregator.RegisterHandler(new RemoteVariableEventsHandler(_updateRemoteVariableService));
    }

    #endregion IEventHandlerSubscriber Implements

    #region IDeviceSettingComponentsProvider Implements

    /// <summary>
    /// Получить модули времени выполнения
    /// </summary>
    public IEnumerable<IInterfaceModule> GetModuleInterfaces()
    {
      // A new InterfacesModule is created on every enumeration, so CreateDefaultComponents works
      // on a fresh instance.
      yield return new InterfacesModule(_formPresenter);
    }

    /// <summary>
    /// Создать корневые контейнеры уза
    /// </summary>
    public IEnumerable<INodeContainer> CreateNodeContainers()
    {
      // Single throws unless the presenter reports exactly one DeviceModel.
      var mainDevice = _formPresenter.GetDeviceOptions<DeviceModel>().Single();
      foreach (var (module, moduleHost) in _lazyLoadedModules.Value)
      {
        // Every loaded module must also be a model factory, otherwise enumeration stops with an
        // exception.
        if (module is not IModelFactory moduleFactory)
          throw new NotImplementInterfaceException<IModelFactory>();

        // Root models are bound to the main device's UniqueId.
        var modelInfo = moduleFactory.CreateModel(new DeviceInstanceInfo(mainDevice.UniqueId, -1));
        yield return modelInfo.CreateNodeContainer(moduleHost);
      }

      var deviceDescription = _formPresenter.GetDeviceDescription();
      if (DeviceExtensionsAreSupported(deviceDescription))
        yield return CreateDeviceExtensionRootNodeContainer(deviceDescription);

      // The Modbus master module is loaded only if at least one container description of the
      // device family satisfies the master specification.
      if (deviceDescription.DeviceFamily.ContainerDescriptions.Any(item => MasterModbusContainerSpecification.Instance.IsSatisfied(item)))
      {
        var module = MasterModbusModuleLoader.LoadMainModule();

        module.Initialize(new MasterModbusHost(deviceDescription
          , _formPresenter
          , _selectVariableFromContainersService
          , _remoteVariablesComponent
          , _eventAggregator
          , _updateRemoteVariableService));

        // The master container is created with a null host.
        var masterNodeContainer = module.CreateNodeContainer(null);
        // The command adds the master's tree node under the first node it is given and throws
        // InvalidOperationException for an empty collection; because this method is an iterator,
        // the assignment happens only once enumeration reaches this point.
        _insertMasterModbusNodeCommand = new ActionCommand<ICollection<NTreeNode>>((ICollection<NTreeNode> treeNodes) => (treeNodes.FirstOrDefault() ?? throw new InvalidOperationException()).Nodes.Add(masterNodeContainer.GetTreeNode()));
      }
    }

    /// <summary>
    /// Получить дерево узлов уза
    /// </summary>
    public IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers)
    {
      // Materialized eagerly so the command below sees every root node; when the input comes from
      // CreateNodeContainers, the first node is the parameters module's root, which receives the
      // master node.
      var treeNodes = nodeContainers.ToList().Select(item =>
      {
        var creatorTreeNode = item.GetTreeNode();
        // A container without model info is treated as having no children.
        CreateTreeNodes(creatorTreeNode, item.GetModelInfo()?.GetModelChildren() ?? Enumerable.Empty<IModelInfo>(), _parametersContainerModuleHost);
        return creatorTreeNode;
      }).ToList();

      _insertMasterModbusNodeCommand.Execute(treeNodes);

      return treeNodes;
    }

    /// <summary>
    /// Создать компоненты по умолчанию
    /// </summary>
    public void CreateDefaultComponents()
    {
      foreach (var interfaceModule in GetModuleInterfaces())
      {
        interfaceModule.CreateDefaultInterface();
      }
    }

    /// <summary>
    /// Освободить ресурсы
    /// </summary>
    public void DisposeModules()
    {
      // Each collected remover's registration is removed.
      _eventRegistrationRemovers.ForEach(item => item.RemoveRegistration());
    }

    #endregion IDeviceSettingComponentsProvider Implements

    #region IDeviceExtensionComponentsProvider Implements

    /// <summary>
    /// Создать дерево узлов для модуля
    /// </summary>
    /// <param name="moduleModel">Модуль</param>
    /// <returns>Узел модуля</returns>
    public NTreeNode CreateModuleModelTreeNode(IDeviceModuleModelInfo moduleModel)
    {
      // Only DeviceExtensionModel instances are accepted; any other module model throws.
      if (moduleModel is not DeviceExtensionModel deviceExtensionModel)
      {
        throw new InvalidOperationException(nameof(moduleModel));
      }

      var deviceExtensionGuid = deviceExtensionModel.UniqueId;
      // A parameter-container model is created for the extension's own UniqueId, not the main
      // device's.
      var modelInfo = CreateContainerParameterModelInfo(deviceExtensionGuid);
      var node = modelInfo.CreateNodeContainer(_parametersContainerModuleHost);
      // Dictionary.Add throws if this node container was already registered.
      _deviceExtensionDictionary.Add(node, deviceExtensionModel);

      var treeNode = node.GetTreeNode();
      CreateTreeNodes(treeNode, modelInfo.GetModelChildren(), _parametersContainerModuleHost);

      return treeNode;
    }

    #endregion IDeviceExtensionComponentsProvider Implements

    #region Private Methods

    /// <summary>
    /// Создать данные контейнера параметров
    /// </summary>
    /// <param name="deviceInstanceUId">
    /// Уникальный идентификатор экземпляра устройства к которому добавляется контейнер
    /// </param>
    /// <returns>Данные контейнера параметров</returns>
    private IModelInfo CreateContainerParameterModelInfo(Guid deviceInstanceUId)
    {
      // Single requires exactly one loaded pair whose host is the parameters container host; if
      // that module is not a model factory, `as` yields null and the next line throws.
      var moduleFactory = _lazyLoadedModules.Value.Single(item => item.Item2 is IParametersContainerModuleHost).Item1 as IModelFactory;

      return (moduleFactory ?? throw new InvalidOperationException(nameof(_lazyLoadedModules))).CreateModel(new DeviceInstanceInfo(deviceInstanceUId, 0));
    }    

    /// <summary>
    /// Создать корневой узел для доп модулей
    /// </summary>
    /// <param name="deviceDescription">Описание устройства</param>
    /// <returns>Узел доп модулей</returns>
    private INodeContainer CreateDeviceExtensionRootNodeContainer(DeviceDescription deviceDescription)
    {
      // Extension services, target devices and stored extension models are gathered before the
      // root node is built.
      var deviceExtensionEventsHandler = _formPresenter.GetDeviceExtensionEventsHandler();
      var createDeviceExtensionService = CreateExtensionServices(deviceDescription, deviceExtensionEventsHandler);
      var devices = _formPresenter.GetDeviceExtensionTargets().ToList();
      // Cast throws InvalidCastException if the repository returns a model of any other type.
      var deviceExtensionModels = _projectSettingsModelRepo.GetDeviceExtensionModels().Cast<DeviceExtensionModel>().ToList();

      var extensionRootContainerNode = new DeviceExtensionRootNodeContainer(new DeviceExtensionRootNodeContextCommandFactory(_formPresenter, createDeviceExtensionService, devices));

      // Stored extension models are turned into child nodes under the new root's tree node.
      createDeviceExtensionService.CreateModelNodes(deviceExtensionModels, extensionRootContainerNode.GetTreeNode());

      return extensionRootContainerNode;
    }

    /// <summary>
    /// Загрузить модули
    /// </summary>
    private IEnumerable<(IModule, IModuleHost)> LoadModules()
    {
      var deviceDescription = _parametersContainerModuleHost.GetDeviceDescription();
      // The cast throws InvalidCastException when the device family is not a ContainersVer2System.
      var containersVer2System = (ContainersVer2System)deviceDescription.DeviceFamily;

      var aggregateCatalog = new AggregateCatalog(new DirectoryCatalog(InOutModulePath));
      // The using declaration disposes the container when the iterator finishes; the Lazy
      // enumerates it fully with ToList, so every LoadModule call runs while the container is
      // still alive.
      using var compositionContainer = new CompositionContainer(aggregateCatalog);
      // Composition fills _lazyParametersViewModules, which LoadModule reads, so it must come
      // before the first LoadModule call.
      Compose(compositionContainer);

      yield return LoadModule(_parametersContainerModuleHost, containersVer2System.ContainerParametersModuleName);
      yield return LoadModule(_passwordContainerHost, PasswordModuleName);

      // The clock module is loaded only for devices that can set time, so the Lazy list holds two
      // or three pairs.
      if (deviceDescription.CanSetTime)
        yield return LoadModule(_dateTimeContainerHost, DateTimeModuleName);
    }

    /// <summary>
    /// Определить компонент времени выполнения
    /// </summary>
    /// <param name="host">Хост</param>
    /// <param name="moduleName">Название модуля</param>
    private (IModule, IModuleHost) LoadModule(IModuleHost host, string moduleName)
    {
      // SingleOrDefault throws if two exports share the same name ignoring case, and returns null
      // if none matches.
      var lazyParametersViewModel =
        _lazyParametersViewModules.SingleOrDefault(item => string.Equals(item.Metadata.ModuleName, moduleName,
          StringComparison.OrdinalIgnoreCase));

      // A missing module is reported as DllNotFoundException with the module name formatted into
      // the resource message.
      if (lazyParametersViewModel == null)
        throw new System.DllNotFoundException(string.Format(Resources.ModuleNotFound, moduleName));

      // Reading Value creates the module instance, which is then also returned below.
      if (lazyParametersViewModel.Value is IEventRegistrationRemover eventRegistrationRemover)
        _eventRegistrationRemovers.Add(eventRegistrationRemover);
      
      return (lazyParametersViewModel.Value, host);
    }
    
    private bool DeviceExtensionsAreSupported(DeviceDescription deviceDescription)
    {
      // Extensions require both at least one extension slot and at least one target device from
      // the presenter.
      return deviceDescription.ExtensionSlotCount > 0 && _formPresenter.GetDeviceExtensionTargets().Any();
    }

    private CreateDeviceExtensionService CreateExtensionServices(DeviceDescription deviceDescription,
      IDeviceExtensionEventsHandler deviceExtensionEventsHandler)
    {
      // The swap service, comparer and command factory share _deviceExtensionDictionary, so
      // extensions registered later in CreateModuleModelTreeNode are visible to all of them.
      var swapDeviceExtensionSlotsService = new SwapDeviceExtensionSlotsService(_deviceExtensionDictionary);
      var freeExtensionSlotService =
        new FindFreeExtensionSlotService(deviceDescription, _projectSettingsModelRepo.GetDeviceExtensionModels());
      var commandsFactory = new DeviceExtensionNodeContextCommandsFactory(
        new DeviceExtensionTreeNodeComparer(_deviceExtensionDictionary), deviceExtensionEventsHandler,
        new RemoveDeviceExtensionService(), _formPresenter, _deviceExtensionDictionary);

      // This provider is passed to the creation service together with the free-slot, swap and
      // command services.
      return new CreateDeviceExtensionService(freeExtensionSlotService, swapDeviceExtensionSlotsService, this,
        commandsFactory, _projectSettingsModelRepo);
    }

    /// <summary>
    /// Recursively adds a tree node for each model and its descendants under root; the root is
    /// expanded only when at least one model was given.
    /// </summary>
    private static void CreateTreeNodes(NTreeNode root, IEnumerable<IModelInfo> modelInfos, IModuleHost host)
    {
      var modelInfoList = modelInfos.ToList();
      
      if (modelInfoList.Count == 0)
        return;

      foreach (var modelInfo in modelInfoList)
      {
        // The modified flag is cleared for every model, including those that produce no tree node.
        modelInfo.IsModified = false;
        
        var childNode = modelInfo.CreateNodeContainer(host)?.GetTreeNode();
        // A model whose container or tree node is null is skipped along with all its children.
        if (childNode == null)
          continue;
        
        // Children are built before the node is attached, so each subtree is complete when it is
        // added.
        CreateTreeNodes(childNode, modelInfo.GetModelChildren(), host);
        root.Nodes.Add(childNode);
      }

      root.Expand();
    }

    private void Compose(CompositionContainer compositionContainer)
    {
      // The hosts and event aggregator are exported into the container so the loaded modules can
      // import them.
      AttributedModelServices.ComposeExportedValue<IParametersContainerModuleHost>(compositionContainer, _parametersContainerModuleHost);
      AttributedModelServices.ComposeExportedValue<IPasswordConteinerHost>(compositionContainer, _passwordContainerHost);
      AttributedModelServices.ComposeExportedValue<IDateTimeContainerHost>(compositionContainer, _dateTimeContainerHost);
      AttributedModelServices.ComposeExportedValue<IEventAggregator>(compositionContainer, _eventAggregator);
      
      try
      {
        // Satisfies this object's ImportMany field from the directory catalog.
        AttributedModelServices.ComposeParts(compositionContainer, this);
      }
      catch (CompositionException e)
      {
        // The message is written to the console and the exception is rethrown with its original
        // stack.
        Console.WriteLine(e.Message);
        throw;
      }
    }

    #endregion Private Methods
  }
}
