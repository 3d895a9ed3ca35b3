using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD
{
    /// <summary>
    /// State of the firmware dialog for a device that does not answer: the devices and extension
    /// modules whose firmware version is known, the page shown, and the choice taken on OK from
    /// the page shown at that moment.
    /// </summary>
    public sealed class SelectFirmwarePresenter : BaseViewModel
    {
        private readonly List<VersionSchema> _mapVersions;
        private Control _currentPage;
        private (DeviceDescription Description, Device Device) _deviceChoice;
        private (DeviceDescription Description, Device Device) _moduleChoice;

        public SelectFirmwarePresenter(List<VersionSchema> mapVersions, IEnumerable<DeviceDescription> devices, IEnumerable<DeviceDescription> modules)
        {
            _mapVersions = mapVersions;
            // Only descriptions whose loader version is in the map can be given a firmware.
            Devices = devices.Where(item => GetFirmwareVersion(item) != null).ToList();
            Modules = modules.Where(item => GetFirmwareVersion(item) != null).ToList();
        }

        public IReadOnlyList<DeviceDescription> Devices { get; }

        public IReadOnlyList<DeviceDescription> Modules { get; }

        public Control CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                // Raised for every property: the form binds to this page through a BindingSource, and under Mono its
                // CurrencyManager pushes a list reset to the bound ContentControl but not a change of one property.
                OnPropertyChanged(string.Empty);
            }
        }

        public DeviceDescription SelectedDeviceDescription { get; private set; }

        public Device SelectedDevice { get; private set; }

        public string GetFirmwareVersion(DeviceDescription description) => _mapVersions.GetVersionScheme(description.LoaderDeviceVersion)?.Version;

        internal void ChooseDevice(DeviceDescription description, Device device) => _deviceChoice = (description, device);

        internal void ChooseModule(DeviceDescription description, Device device) => _moduleChoice = (description, device);

        /// <summary>
        /// Takes the choice of the page shown; a page with nothing chosen leaves no selection.
        /// </summary>
        public void OnOk()
        {
            var choice = CurrentPage is Views.SelectModuleFirmware ? _moduleChoice : _deviceChoice;
            SelectedDeviceDescription = choice.Description;
            SelectedDevice = choice.Device;
        }
    }
}
