/*
 * Finds the parameters factory for an extension module. It looks the module up by hardware name in
 * the device family's module list, then loads the named factory from the module's library on first
 * request. The factory is cached by factory name, so later calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.Helper;
using Owen.General;
using Owen.ProgrammableRelay.LowLevelStructures;

namespace ProgramRelayFBD.Factories
{
    
    internal sealed class DeviceModuleParametersResolver : IDeviceModuleParametersResolver
    {
        /// <summary>
        /// Keyed by factory name alone and filled only in ResolveModuleParamertersFactory.
        /// </summary>
        private readonly Dictionary<string, IDeviceModuleParametersFactory> _parametersFactories;
        
        public DeviceModuleParametersResolver()
        {
            _parametersFactories = new Dictionary<string, IDeviceModuleParametersFactory>();
        }

        public IDeviceModuleParametersFactory ResolveModuleParamertersFactory(
            IDeviceModuleModelInfo moduleInfo, DeviceDescription deviceDescription)
        {
            // The cast requires the family to be a Series200System, and the hardware name match
            // ignores case.
            var moduleDescription = ((Series200System)deviceDescription.DeviceFamily).DeviceModules
                .FirstOrDefault(item =>
                    {
                        return string.Equals(item.HardwareDev, moduleInfo.HardwareDev, StringComparison.OrdinalIgnoreCase);
                    });
            if (moduleDescription == null)
            {
                throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ModuleDescriptionNotFound, moduleInfo.HardwareDev));
            }

            var parametersFactoryLibrary = moduleDescription.ParametersFactory;
            // A module that names no parameters factory gets the shared empty factory, which is
            // not cached.
            if (string.IsNullOrEmpty(parametersFactoryLibrary))
            {
                return EmptyModuleParametersFactory.Instance;
            }

            if (_parametersFactories.TryGetValue(parametersFactoryLibrary, out var factory))
            {
                return factory;
            }

            // The library path is built from the application's base directory, not the working
            // directory.
            factory = ModuleLoader.Resolve<IDeviceModuleParametersFactory>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, moduleDescription.Library), parametersFactoryLibrary);
            _parametersFactories[parametersFactoryLibrary] = factory;
            
            return factory;
        }
    }
}
