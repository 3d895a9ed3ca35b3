/*
 * Builds one ContainerParametersHost per call. Each call creates new services for variable
 * reference lookup, linker items, device descriptions and update-mode values, wired around the
 * presenter, variable manager and repositories injected once. Every host created here shares the
 * same container template repository, and therefore its cache.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    internal class ParameterContainerModuleHostFactory : IParameterContainerHostFactory
    {
        private readonly FormPresenter _presenter;
        private readonly IVariableManager _variableManager;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        public ParameterContainerModuleHostFactory(FormPresenter presenter, IVariableManager variableManager,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository)
        {
            _presenter = presenter;
            _variableManager = variableManager;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
        }

        public IParametersContainerModuleHost CreateParameterContainerHost(DeviceDescription description,
            IGenerateContainerNameService containerNameGenerator,
            IGenerateContainerParameterPathService containerParameterPathGenerator,
            ISelectVariableFromContainersService selectVariableFromContainersService)
        {
            var retriever = new VariableReferenceFromContainerService(containerNameGenerator,
                containerParameterPathGenerator, _variableManager, new FindVariableReferenceService());
            // The as cast yields null when the description's family is not a ContainersVer2System,
            // and that null is passed to the linker repository as it is.
            var linkerRepository = new LinkerDescriptionItemRepository(_descriptionItemRepository, description.DeviceFamily as Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System);
            // Built from the presenter's current device description, not from the description
            // argument. The same instance also feeds the update service below.
            var deviceDescriptionRepository = new DeviceDescriptionRepository(_presenter.GetDeviceDescription(), _projectSettingsModelRepo);

            // Takes the project document from the presenter's view at the moment the host is
            // created.
            var updateService = new UpdateModeParameterValueService(
                _presenter.View.GetProjectDocument(), _projectSettingsModelRepo, deviceDescriptionRepository);

            // The host receives the description argument, not the presenter's description, as its
            // device description.
            return new ContainerParametersHost(_presenter, description, _variableManager, retriever,
                selectVariableFromContainersService, updateService, _projectSettingsModelRepo, linkerRepository, _containerTemplateRepository);
        }
    }
}
