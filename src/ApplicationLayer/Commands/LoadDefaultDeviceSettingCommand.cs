/*
 * Rebuilds the project's device settings models from the connected device's description and the
 * current repository contents. It adds the screen, date-time and algorithm-properties models, then
 * replaces the whole repository with the result.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public sealed class LoadDefaultDeviceSettingCommand : ICommand
    {
        private readonly IFormView _mainForm;
        private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;

        public LoadDefaultDeviceSettingCommand(IFormView mainForm, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo)
        {
            _mainForm = mainForm;
            _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
        }

        public void Execute()
        {
            // GetAll is read while building, before Clear runs, so the builder still sees the
            // models held until now; the date-time model takes the main form's device.
            var newDatas = new ModelInfoCollectionBuilder(_mainForm.Presenter.GetDeviceDescription(), _deviceAdjustmentOptionsRepo.GetAll())
                .AddScreenModel()
                .AddDataTimeModel(_mainForm.Device)
                .AddAlgorithmPropertiesModel()
                .Build();
            // Clear first and add afterwards, so the repository ends holding exactly what Build
            // returned and nothing else.
            _deviceAdjustmentOptionsRepo.Clear();
            foreach (IModelInfo data in newDatas)
            {
                _deviceAdjustmentOptionsRepo.Add(data);
            }
        }
    }
}
