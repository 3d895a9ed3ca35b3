/*
 * Builds the device settings presenter and, each time the presenter asks, the component provider
 * that fills it, choosing that provider by the container version of the device family of the
 * current project. The public Create gathers module descriptions and an event aggregator once and
 * gives DeviceSettingsPresenter a callback. The private Create runs on each callback: it reads the
 * device again and wires one of two providers. Container versions 0 and 1 get a default provider,
 * and version 2 gets a container-based provider. Version 2 also gets a chain of network variable
 * validators built over a fixed Modbus register storage description.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using ProgramRelayFBD.AntiCorruptionLayer;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Proxies;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.Validators;
using Owen.ProgrammableRelay;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Factories;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class DeviceSettingsPresenterBuilder : IDeviceSettingsPresenterFactory
    {
        #region Fields

        private readonly AddOnsInstallerFacade _addOnsInstallerFacade;
        private readonly RunProjectJsonConverter _runProjectJsonConverter;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        #endregion

        #region Constructors

        public DeviceSettingsPresenterBuilder(
            AddOnsInstallerFacade addOnsInstallerFacade,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            RunProjectJsonConverter runProjectJsonConverter)
        {
            _addOnsInstallerFacade = addOnsInstallerFacade;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            // Only the JSON converter is checked for null here; the other dependencies are stored
            // exactly as passed.
            _runProjectJsonConverter = runProjectJsonConverter ?? throw new ArgumentNullException(nameof(runProjectJsonConverter));
        }

        #endregion

        public DeviceSettingsPresenter Create(IFormView mainForm, IShowProgressForm showProgressForm,
            IEventAggregator? eventAggregator = null)
        {
            // ToList runs the description query once. The presenter and every provider built later
            // through the callback then share this same list instead of querying again.
            var moduleDescriptions = ModuleDescriptionAgent.Instance.GetModuleDescriptions().ToList();
            // When the caller supplies no aggregator, EmptyEventAggregator is used and drops every
            // event. Components can then publish events and register handlers without null checks.
            var ea = eventAggregator ?? new EmptyEventAggregator();
            // The lambda delays building components until the presenter supplies itself as
            // settings. The form, descriptions, aggregator and progress form are captured now and
            // reused on every call.
            return new DeviceSettingsPresenter(mainForm.Presenter, moduleDescriptions, settings => Create(settings, mainForm, moduleDescriptions, ea, showProgressForm));
        }

        private IDeviceSettingComponentsProvider Create(
            DeviceSettingsPresenter deviceSettingsPresenter,
            IFormView mainForm,
            IEnumerable<DeviceDescription> moduleDescriptions,
            IEventAggregator eventAggregator,
            IShowProgressForm showProgressForm)
        {
            var presenter = mainForm.Presenter;
            // The device description is fetched again on every callback, so the provider always
            // matches the device the project holds at that moment.
            var device = presenter.GetDeviceDescription();

            // Versions 0 and 1 build the same provider; any other value except 2 throws
            // NotSupportedException.
            switch (device.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    return new DefaultComponentsProvider(
                        presenter,
                        new InputOutputModuleHost(device),
                        new InterfaceModuleHostAdapter(presenter, deviceSettingsPresenter, _projectSettingsModelRepo,
                            _runProjectJsonConverter,
                            showProgressForm, new IndexFileNameIfNeededService(), new MoveFileService()),
                        deviceSettingsPresenter,
                        _addOnsInstallerFacade, moduleDescriptions, _projectSettingsModelRepo);

                case 2:
                    // Version 2 needs an open project document for its variable manager and unique
                    // id. With no document, InvalidOperationException is thrown before any
                    // component is created.
                    var projectDocument = mainForm.GetProjectDocument() ?? throw new InvalidOperationException();

                    var managerInfoVariables = projectDocument.ManagerInfoVariables;
                    var selectVariablePageFactory = presenter.CreateVariablePageFactoryByProject();
                    var timeContainerFactory = new TimeContainerFactory(device, _descriptionItemRepository);
                    var selectVariableAndApplyService = new SelectVariableFromContainersService(presenter,
                        selectVariablePageFactory,
                        managerInfoVariables, presenter, _projectSettingsModelRepo, device);

                    var remoteSlaveDeviceQueryRepository = new RemoteSlaveDeviceModelRepository(_projectSettingsModelRepo);
                    var remoteVariableQueryRepository = new RemoteVariableModelRepository(_projectSettingsModelRepo);
                    var getFirstAvailableModbusAddressService =
                        new GetFirstAvailableModbusAddressService(new GetFreeModbusAddressService());

                    // The same aggregator is shared by this context, by the synchronization
                    // service and by the slave devices component.
                    var commandHandlingContext = new AdapterToMasterContext(eventAggregator);
                    // A single function manager, built from the read and write function lists of
                    // the device's Modbus master, serves both the validator chain and the slave
                    // devices component.
                    var functionManager = new NetworkVariableFunctionManager(device.MasterModbus.ReadFunctions,
                        device.MasterModbus.WriteFunctions);
                    var updateRemoteVariableService = new UpdateRemoteVariableService(
                        remoteVariableQueryRepository, managerInfoVariables,
                        CreateValidatorChain(functionManager), commandHandlingContext);

                    var remoteSlaveDevicesComponent =
                        new RemoteSlaveDevicesComponent(
                            remoteVariableQueryRepository,
                            remoteSlaveDeviceQueryRepository,
                            new SynchronizeWithVariableManagerService(managerInfoVariables, projectDocument.UniqueId,
                                eventAggregator),
                            functionManager,
                            getFirstAvailableModbusAddressService,
                            eventAggregator);

                    return new DeviceContainerComponentsProvider(
                        new PasswordContainerHost(device, mainForm.Device,
                            presenter.CreateCheckDevicePasswordService(), presenter),
                        presenter,
                        new ParameterContainerModuleHostFactory(presenter, managerInfoVariables,
                            _projectSettingsModelRepo, _containerTemplateRepository, _descriptionItemRepository),
                        new DateTimeContainerHost(presenter, mainForm.Device, timeContainerFactory),
                        selectVariableAndApplyService,
                        remoteSlaveDevicesComponent, eventAggregator, updateRemoteVariableService,
                        _projectSettingsModelRepo);

                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Each validator's constructor receives the next one, so the chain runs in this order:
        /// address, bit, register range, read function, write function.
        /// </summary>
        internal static BaseValidator<IRs485VariableInfo> CreateValidatorChain(
            NetworkVariableFunctionManager functionManager)
        {
            return new NetworkVariableAddressValidator(
                new NetworkVariableBitValidator(new ModbusRegisterRangeValidator(GetStorageDescription().GetModbusRegisterRanges(),
                    new NetworkVariableReadFunctionValidator(functionManager, new NetworkVariableWriteFunctionValidator(functionManager)))));
        }

        /// <summary>
        /// Describes one storage area that starts at register "0" with a count of 65536, so it
        /// covers addresses 0 through 65535. GetModbusRegisterRanges converts it into ranges for
        /// the register range validator.
        /// </summary>
        private static IEnumerable<StorageDescription> GetStorageDescription()
        {
            return new[]
            {
                new StorageDescription(new[]
                {
                    new AddressOutside
                    {
                        AddressRegister = "0",
                        Count = 65536
                    }
                })
            };
        }
    }
}
