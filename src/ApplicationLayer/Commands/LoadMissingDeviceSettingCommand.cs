/*
 * Rebuilds the device settings models by adding the algorithm-properties model and the containers
 * ver2 model taken from the project document. It then replaces the repository contents with the
 * built set.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public sealed class LoadMissingDeviceSettingCommand : ICommand
    {
        private readonly IFormView _mainForm;
        private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;

        public LoadMissingDeviceSettingCommand(IFormView mainForm, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo)
        {
            _mainForm = mainForm;
            _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
        }

        public void Execute()
        {
            // The existing models are passed to the builder before the repository is cleared, so
            // the builder works from the current contents.
            var newDatas = new ModelInfoCollectionBuilder(_mainForm.Presenter.GetDeviceDescription(), _deviceAdjustmentOptionsRepo.GetAll())
                .AddAlgorithmPropertiesModel()
                .AddContainersVer2DeviceModel(_mainForm.GetProjectDocument())
                .Build();
            // After this loop the repository holds only the built collection; anything Build left
            // out is gone.
            _deviceAdjustmentOptionsRepo.Clear();
            foreach (IModelInfo data in newDatas)
            {
                _deviceAdjustmentOptionsRepo.Add(data);
            }
        }
    }
}
