using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// The extension modules that can be put in the slots of a device: the device packets in <c>BinPackets\EXT</c> of the
    /// user's application data (beside <c>BinPackets\PR</c> of the devices), read once on first use.
    /// </summary>
    public sealed class DeviceExtensionTargetRepository : IDeviceExtensionTargetRepository
    {
        private readonly Lazy<Dictionary<string, IDeviceTarget>> _targets = new Lazy<Dictionary<string, IDeviceTarget>>(LoadTargets);

        /// <summary>Every module, for a device that has extension slots; none for a device without.</summary>
        public IEnumerable<IDeviceTarget> GetCompatibleTargets(DeviceDescription description)
        {
            return description != null && description.ExtensionSlotCount > 0
                ? _targets.Value.Values
                : Enumerable.Empty<IDeviceTarget>();
        }

        /// <summary>The module with the hardware identifier (case ignored), or null.</summary>
        public IDeviceTarget GetByDev(string hardwareDev)
        {
            return hardwareDev != null && _targets.Value.TryGetValue(hardwareDev, out var target) ? target : null;
        }

        private static Dictionary<string, IDeviceTarget> LoadTargets()
        {
            var targets = new Dictionary<string, IDeviceTarget>(StringComparer.OrdinalIgnoreCase);
            var path = Path.Combine(Application.UserAppDataPath, "BinPackets\\EXT");
            if (!Directory.Exists(path))
                return targets;

            foreach (var (deviceDescription, _) in new DeviceDescriptionFileRepository().LoadFromPath(path))
            {
                deviceDescription.AssignInputVariableIndexes();
                deviceDescription.AssignOutputVariableIndexes();
                targets[deviceDescription.Dev] = new DeviceTarget(deviceDescription, null);
            }
            return targets;
        }
    }
}
