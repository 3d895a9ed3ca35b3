/*
 * Lets the user pick a device target in a modal dialog. The choices come either from the group of
 * a given device, excluding that device, or from GetAllButMacro on the repository. Both paths wrap
 * the targets in view models and open the SelectDevice form with the current device's Dev value
 * passed in. They return the chosen description, or null on cancel.
 */
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceSelection;
using ProgramRelayFBD.DomainLayer;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class SelectDeviceService : ISelectDeviceService
    {
        private readonly IDeviceTargetRepository _targetRepository;
        private readonly IWin32Window _owner;

        public SelectDeviceService(IDeviceTargetRepository targetRepository, IWin32Window owner)
        {
            _targetRepository = targetRepository;
            _owner = owner;
        }

        #region Implementation of ISelectDeviceService

        /// <inheritdoc />
        public Owen.ProgrammableRelay.DeviceDescription ByDeviceGroup(Owen.ProgrammableRelay.DeviceDescription deviceDescription,
                                                              Owen.ProgrammableRelay.DeviceDescription selectedDevice)
        {
            var exceptDevParameter = deviceDescription.Dev;

            // Excludes targets whose Dev parameter matches the given device's Dev, ignoring case,
            // so the device being replaced is not offered. The filter runs lazily when
            // SelectDevice builds its list.
            var devicesByGroup = _targetRepository.GetByGroupName(deviceDescription.GroupName).Where(item => !string.Equals(item.GetDevParameterValue(), exceptDevParameter, System.StringComparison.OrdinalIgnoreCase));

            return SelectDevice(devicesByGroup, selectedDevice);
        }

        /// <inheritdoc />
        public Owen.ProgrammableRelay.DeviceDescription AmongAllDevices(Owen.ProgrammableRelay.DeviceDescription selectedDevice)
        {
            var devicesByGroup = _targetRepository.GetAllButMacro();

            return SelectDevice(devicesByGroup, selectedDevice);
        }
        #endregion

        private Owen.ProgrammableRelay.DeviceDescription SelectDevice(System.Collections.Generic.IEnumerable<IDeviceTarget> targets, Owen.ProgrammableRelay.DeviceDescription selectedDevice)
        {
            // selectedDevice may be null, in which case no Dev value is passed to the presenter.
            var presenter = new SelectDevicePresenter(targets.Select(item => new DeviceDescriptionViewModel(item)).ToList(), selectedDevice?.Dev);

            using (var form = new SelectDevice(presenter))
            {
                var result = form.ShowDialog(_owner);
                // Only Cancel yields null; any other dialog result returns the descriptor of
                // presenter.SelectedDescription.
                if (result == DialogResult.Cancel)
                    return null;

                return presenter.SelectedDescription.Descriptor;
            }
        }
    }
}
