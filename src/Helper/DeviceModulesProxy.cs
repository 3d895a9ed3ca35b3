/*
 * Lazily creates the extension device modules described by the host's device family and caches
 * them for later calls.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay.Series200;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD.Helper {

  /// <summary>
  /// Предоставляет прокси для расширенных промежуточных устройств.
  /// </summary>
  public sealed class DeviceModulesProxy {

    #region Поля

    private List<IModule> _modules;

    #endregion

    #region Методы


    /// <summary>
    /// Loads the modules on the first call and keeps them; later calls ignore their host argument.
    /// If loading throws, _modules stays null and the next call tries again.
    /// </summary>
    internal IEnumerable<IModule> GetDeviceModules(IModuleHost host) => _modules ?? (_modules = new List<IModule>(LoadDeviceModules(host)));

    private static IEnumerable<IModule> LoadDeviceModules(IModuleHost host) {
      // The device family must be a Series200System, or the cast throws. Each module's factory
      // library is resolved from the application's base directory.
      return ((Series200System) host.GetDeviceDescription().DeviceFamily).DeviceModules
         .Select(deviceModule => ModuleLoader.Resolve<IDeviceModuleFactory>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                                                         deviceModule.Library),
                                                                            deviceModule.ModuleFactory)
                                              .CreateDeviceModule(deviceModule.HardwareDev, host));
    }

    #endregion

  }

}
