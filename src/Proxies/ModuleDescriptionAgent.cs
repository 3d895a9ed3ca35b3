/*
 * Process-wide singleton that loads the current brand's module device descriptions on first
 * request and caches them for later calls.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Proxies
{
    sealed class ModuleDescriptionAgent
    {
        public static ModuleDescriptionAgent Instance => _instance;

        ModuleDescriptionAgent()
        {
        }

        internal IEnumerable<DeviceDescription> GetModuleDescriptions()
        {
            // Once loaded, the cached list is returned, even if it is empty.
            if (_moduleDescriptions != null)
            {
                return _moduleDescriptions;
            }

            var sourceData = Brand.Current.GetTargetsSource();
            // ToList forces every target to be loaded and disposed within this call; if loading
            // throws, the cache stays null and the next call tries again.
            return _moduleDescriptions = sourceData.GetModuleTargets().Select(item =>
            {
                using (item)
                {
                    return DeviceDescription.LoadDescription(item);
                } 
            }).ToList();
        }
	    List<DeviceDescription> _moduleDescriptions;

        static readonly ModuleDescriptionAgent _instance = new ModuleDescriptionAgent();
    }
}
