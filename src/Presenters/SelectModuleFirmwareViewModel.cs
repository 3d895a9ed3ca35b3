using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// The extension-module page of the firmware dialog: the modules offered and the one chosen.
    /// The firmware goes through the main device's connection.
    /// </summary>
    public sealed class SelectModuleFirmwareViewModel
    {
        private readonly SelectFirmwarePresenter _presenter;
        private readonly Device _mainDevice;

        public SelectModuleFirmwareViewModel(SelectFirmwarePresenter presenter, Device mainDevice, DeviceDescription connectedDescription)
        {
            _presenter = presenter;
            _mainDevice = mainDevice;
            // The connected module, when it is one of those offered, is chosen from the start.
            InitialItem = presenter.Modules.FirstOrDefault(item => item.Equals(connectedDescription));
            if (InitialItem != null)
                Select(InitialItem);
        }

        public IReadOnlyList<DeviceDescription> Items => _presenter.Modules;

        public DeviceDescription InitialItem { get; }

        public string GetText(DeviceDescription description) => description.Name + " (" + _presenter.GetFirmwareVersion(description) + ")";

        public void Select(DeviceDescription description) => _presenter.ChooseModule(description, _mainDevice);
    }
}
