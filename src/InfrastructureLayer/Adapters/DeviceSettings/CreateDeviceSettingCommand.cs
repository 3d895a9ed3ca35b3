/*
 * Rebuilds the project settings repository from the current device description, then asks a newly
 * created device settings presenter to create its default components. Execute clears the
 * repository first, so models from an earlier run do not remain beside the new ones. It then adds
 * each model from the builder chain (screen, date-time, algorithm properties, version-2
 * containers) in the order the builder yields them. The presenter is created only after the
 * repository is filled.
 */
using ProgramRelayFBD.ApplicationLayer;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings
{
    public sealed class CreateDeviceSettingCommand : ICommand
    {
        private readonly IFormView _mainForm;
        private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IShowProgressForm _showProgressForm;

        public CreateDeviceSettingCommand(IFormView mainForm,
            IDeviceSettingsPresenterFactory deviceSettingsPresenterFactory,
            IProjectSettingsModelRepository projectSettingsModelRepository, IShowProgressForm showProgressForm)
        {
            _mainForm = mainForm;
            _deviceSettingsPresenterFactory = deviceSettingsPresenterFactory;
            _projectSettingsModelRepo = projectSettingsModelRepository;
            _showProgressForm = showProgressForm;
        }

        public void Execute()
        {
            var deviceDescription = _mainForm.Presenter.GetDeviceDescription();

            // Clearing before adding means a second Execute replaces the models instead of
            // duplicating them.
            _projectSettingsModelRepo.Clear();

            foreach (var modelInfo in new ModelInfoCollectionBuilder(deviceDescription).AddScreenModel()
                         .AddDataTimeModel(_mainForm.Device)
                         .AddAlgorithmPropertiesModel()
                         .AddContainersVer2DeviceModel(_mainForm.GetProjectDocument())
                         .Build())
            {
                _projectSettingsModelRepo.Add(modelInfo);
            }

            // The using declaration disposes the presenter when Execute returns, right after the
            // default components are created.
            using var presenter = _deviceSettingsPresenterFactory.Create(_mainForm, _showProgressForm);

            presenter.CreateDefaultComponents();
        }
    }
}
