using System;
using CommandProcessor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// A module removed in the device settings takes its inputs and outputs off the scheme and leaves the project's
    /// settings; a module moved to another slot changes the project. The program is rebuilt either way.
    /// </summary>
    internal sealed class DeviceExtensionEventsHandler : IDeviceExtensionEventsHandler
    {
        private readonly IRemoveDeviceExtensionService _removeService;
        private readonly IFormView _mainView;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public DeviceExtensionEventsHandler(IDeviceExtensionTargetRepository extensionTargetRepository, IEventAggregator eventAggregator,
            IRemoveDeviceExtensionService removeService, IFormView mainView, IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _removeService = removeService ?? throw new ArgumentNullException(nameof(removeService));
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        }

        /// <exception cref="InvalidOperationException">
        /// An input or output of the module is connected on the scheme; those elements are selected and the module stays.
        /// </exception>
        public void ExtensionModuleRemovingEventHandler(DeviceExtensionModelRemovingEvent args)
        {
            if (!_removeService.RemoveFromProject(args.DeviceExtensionModuleModel, _mainView.GetProjectDocument()))
                throw new InvalidOperationException(Resources.String670);
            _projectSettingsModelRepo.Remove(args.DeviceExtensionModuleModel);
            ProjectChanged();
        }

        public void ExtensionModuleSlotChangedEventHandler(DeviceExtensionSlotChangedEvent args)
        {
            ProjectChanged();
        }

        private void ProjectChanged()
        {
            _mainView.Presenter.SetModifiedProject();
            _mainView.SetNeedUpdateProgram();
        }
    }
}
