/*
 * Discovers devices that are reached through Parameter reads. Before reading Dev and Ver it
 * ensures the d.sel parameter is 0, writing 0 when it reads another or unparsable value. One d.sel
 * Parameter instance is shared by discovery and by the switching service built from it. When there
 * are modules, a successful d.sel write selects switching through d.sel, a ParameterNotFound error
 * selects switching by address, and any other failure throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    internal sealed class DiscoverJalmenexDeviceService : BaseDiscoveringDeviceService
    {
        private readonly Parameter _dSel;

        public DiscoverJalmenexDeviceService()
        {
            // This single instance is later handed to SwitchToDeviceThroughDSelService, so its
            // Value is state shared across calls.
            _dSel = CreateDSelParameter();
        }

        private static Parameter CreateDSelParameter()
        {
            return new Parameter("d.sel", typeof(byte));
        }

        public override bool DiscoverDevice(Device device)
        {
            return DiscoverDevice(device, CancellationToken.None);
        }

        public override Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            // The blocking probe runs on a task; an already-cancelled token stops the task from
            // starting, and inside the probe the token is checked only after the reads.
            return Task.Factory.StartNew(() => DiscoverDevice(device, cancellationToken), cancellationToken);
        }

        public override BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device,
            Owen.ProgrammableRelay.DeviceDescription deviceDescription)
        {
            return deviceDescription.ExtensionSlotCount == 0
                ? (BaseSwitchToEachDeviceService)new SwitchToSingleDeviceService(device)
                : DetectSwitchingDeviceWithModulesService(device);
        }

        internal BaseSwitchToEachDeviceService DetectSwitchingDeviceWithModulesService(Device device)
        {
            // The write of 0 doubles as a probe: whether it succeeds or fails with
            // ParameterNotFound decides the switching method.
            SetTimeout(device.SerialPort, 500);
            _dSel.Value = "0";
            if (device.OpenAndWrite(_dSel))
            {
                return new SwitchToDeviceThroughDSelService(device, _dSel);
            }
            if (device.GetLastError() == Device.ParameterNotFound)
            {
                return new SwitchToDeviceThroughAddressService(device);
            }
            throw new NotSupportedException();
        }

        private bool DiscoverDevice(Device device, CancellationToken cancellationToken)
        {
            SetTimeout(device.SerialPort, 500);
            // If d.sel reads and holds anything but 0 (for example "2" or a non-number), 0 is
            // written and a failed write returns false. Otherwise (the read failed or gave 0)
            // discovery stops only when _dSel.Error equals AnyDeviceNotFound.
            if (device.ReadParameter(_dSel) && (!uint.TryParse(_dSel.Value, out uint result) || result != 0U))
            {
                _dSel.Value = "0";
                if (!device.WriteParameter(_dSel))
                {
                    return false;
                }
            }
            else if (string.Equals(_dSel.Error, Properties.Resources.AnyDeviceNotFound))
            {
                return false;
            }

            // Reads go into clones, and Ver is read only after Dev succeeds, so the device's own
            // parameters are updated together below.
            var dev = (Parameter)device.Dev.Clone();
            var ver = (Parameter)device.Ver.Clone();
            bool success = device.ReadParameter(dev);
            if (success)
            {
                device.ReadParameter(ver);
            }

            // Cancellation is checked before the copy, so a cancelled probe leaves device.Dev and
            // device.Ver untouched.
            cancellationToken.ThrowIfCancellationRequested();
            device.Dev.Value = dev.Value;
            device.Dev.Error = dev.Error;
            device.Ver.Value = ver.Value;
            device.Ver.Error = ver.Error;

            // The result depends on Dev alone; a failed Ver read still returns true, with its
            // error copied.
            return success;
        }
    }
}
