using System.Collections.Generic;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// The device page of the firmware dialog: the devices offered and the one chosen.
    /// </summary>
    public sealed class SelectDeviceFirmwareViewModel
    {
        private readonly SelectFirmwarePresenter _presenter;

        public SelectDeviceFirmwareViewModel(SelectFirmwarePresenter presenter)
        {
            _presenter = presenter;
        }

        public IReadOnlyList<DeviceDescription> Items => _presenter.Devices;

        public string GetText(DeviceDescription description) => description.Name + " (" + _presenter.GetFirmwareVersion(description) + ")";

        /// <summary>
        /// The firmware goes through the given device's connection.
        /// </summary>
        public void Select(DeviceDescription description, Device device) => _presenter.ChooseDevice(description, device);
    }
}
