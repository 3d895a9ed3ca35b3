/*
 * Keeps an ordered, non-empty list of configuration items, where the first entry is the main
 * device and all later entries are modules.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class DevicesConfiguration
    {
        private readonly List<ConfigurationItem> _devices;

        public DevicesConfiguration(IEnumerable<ConfigurationItem> devices)
        {
            _devices = devices.ToList();
            if (_devices.Count < 1)
            {
                // Rejecting an empty list is what lets GetMainDeviceConfiguration take element 0
                // without a bounds check.
                throw new System.ArgumentException(Resources.ConfigurationMustContainAtLeastOneDevice, nameof(devices));
            }
        }

        [NotNull]
        internal ConfigurationItem GetMainDeviceConfiguration()
        {
            return _devices.ElementAt(0);
        }

        internal IEnumerable<ConfigurationItem> GetModuleDeviceConfigurations()
        {
            return _devices.Skip(1);
        }
    }
}
