/*
 * Assembles an ExternalBuildingEnvironment from long-lived repositories held here plus the write
 * service and additional-file repository passed to each call. Create reads the main view's current
 * device description on every call, so each environment is built for the device selected at that
 * moment. It wraps that description with project settings in a new DeviceDescriptionRepository,
 * which is shared by the instance generator, the link-node updater and the environment.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public sealed class ExternalBuildingEnvironmentFactory
	{
		private readonly IFormView _mainView;
		private readonly IMappingParameterRepository _mappingParameterRepo;
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
		private readonly IDescriptionItemRepository _descriptionItemRepository;
		private readonly IContainerTemplateRepository _containerTemplateRepository;
		private readonly IRunProgramBuilderFile _runProgramBuilderFile;

		public ExternalBuildingEnvironmentFactory(
			IFormView mainView,
			IMappingParameterRepository mappingParameterRepo,
			IProjectSettingsModelRepository projectSettingsModelRepository,
			IDescriptionItemRepository descriptionItemRepository,
			IContainerTemplateRepository containerTemplateRepository,
			IRunProgramBuilderFile runProgramBuilderFile)
		{
			_mainView = mainView;
			// The mapping repository and program builder file are required; the other dependencies
			// are stored as given, null included.
			_mappingParameterRepo = mappingParameterRepo ?? throw new ArgumentNullException(nameof(mappingParameterRepo));
			_projectSettingsModelRepository = projectSettingsModelRepository;
			_descriptionItemRepository = descriptionItemRepository;
			_containerTemplateRepository = containerTemplateRepository;
			_runProgramBuilderFile = runProgramBuilderFile ?? throw new ArgumentNullException(nameof(runProgramBuilderFile));
		}

		public ExternalBuildingEnvironment Create(IWriteCurrentProgramService writeCurrentProgram, IAdditionalFileRecordRepository additionalFileRecordRepository)
		{
			// The rollback service and change-model repository are new on every Create call and
			// are given only to the instance generator.
			var rollBackContainerChangesService = new RollBackContainerChangesService(_descriptionItemRepository);
			var containerChangeModelRepo = new ContainerChangeModelRepository(_projectSettingsModelRepository);
			var deviceDescription = _mainView.Presenter.GetDeviceDescription();
			var deviceDescriptionRepository = new DeviceDescriptionRepository(deviceDescription, _projectSettingsModelRepository);
			var generateContainerInstances = new GenerateContainerInstancesService(_descriptionItemRepository, _projectSettingsModelRepository,
				rollBackContainerChangesService, containerChangeModelRepo, deviceDescriptionRepository);
			// The link-node updater gets its own ContainerChangeModelRepository instance over the
			// same project settings repository, separate from the generator's.
			var updateLinkNodesService = new UpdateLinkNodesService(new ContainerChangeModelRepository(_projectSettingsModelRepository), new FindNodeIndexService(),
				new FindNodeValueService(), deviceDescriptionRepository);
			return new ExternalBuildingEnvironment(writeCurrentProgram, _mainView, generateContainerInstances, _mappingParameterRepo,
				additionalFileRecordRepository, updateLinkNodesService, _projectSettingsModelRepository, deviceDescriptionRepository, _containerTemplateRepository);
		}
	}
}
