/*
 * Enumerates a main device and the modules in its extension slots, yielding slot address, device
 * and description for each one found. The main device is looked up among the loaded targets by its
 * Dev value and modules in the module description catalogue, with unknown Dev values passed to
 * deviceNotFound. As an iterator it does nothing until enumerated, and the final switch back to
 * the head runs only if enumeration reaches the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    public sealed class DetectDevicesService
    {
        private readonly IDeviceTargetRepository _loadedTargetRepo;

        public DetectDevicesService(IDeviceTargetRepository loadedTargetRepo)
        {
            _loadedTargetRepo = loadedTargetRepo;
        }

        public IEnumerable<(uint slotAddress, IDevice device, DeviceDescription deviceDescription)> DetectStartingFromMainDevice(
            Device mainDevice,
            Action<string> deviceNotFound)
        {
            Parameter dev = mainDevice.Dev;
            if (!mainDevice.OpenAndTestConnection())
            {
                yield break;
            }

            DeviceDescription mainDeviceDescription = _loadedTargetRepo.GetByDevValue(dev.Value)?.GetDeviceDescription();
            // The main device is yielded at slot 0 even with a null description; the caller
            // receives it before deviceNotFound is called on the next step.
            yield return (0, mainDevice, mainDeviceDescription);
            if (mainDeviceDescription == null)
            {
                deviceNotFound(dev.Value);
                yield break;
            }
            BaseSwitchToEachDeviceService switchToDeviceService = mainDevice.DetectSwitchingDeviceService(mainDeviceDescription);
            if (switchToDeviceService == null)
            {
                yield break;
            }

            // Slots run from 1 up to and including ExtensionSlotCount, so two slots probe 1 and 2.
            // A slot whose Dev and Ver cannot be read is skipped without calling deviceNotFound.
            for (uint slotNumber = 1; slotNumber <= mainDeviceDescription.ExtensionSlotCount; slotNumber++)
            {
                IDevice inSlotDevice = switchToDeviceService.SwitchToDevice(slotNumber, null);
                Parameter inSlotDev = inSlotDevice.Dev;
                Parameter inSlotVer = inSlotDevice.Ver;
                if (!inSlotDevice.OpenAndRead(new[] { inSlotDev, inSlotVer }))
                {
                    continue;
                }

                DeviceDescription inSlotDeviceDescription = GetModuleDeviceDescription(inSlotDev.Value);
                if (inSlotDeviceDescription == null)
                {
                    deviceNotFound(inSlotDev.Value);
                    continue;
                }

                yield return (slotNumber, inSlotDevice, inSlotDeviceDescription);
            }

            // The head is selected again, so that it is the one that answers after the scan.
            switchToDeviceService.SwitchToHeadDevice();
        }

        private static DeviceDescription GetModuleDeviceDescription(string dev)
        {
            // Matching ignores case, and the first matching description wins; null comes back when
            // none matches.
            return ModuleDescriptionAgent.Instance.GetModuleDescriptions().FirstOrDefault(item => string.Equals(dev, item.Dev, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
