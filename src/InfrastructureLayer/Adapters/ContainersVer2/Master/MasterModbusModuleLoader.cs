/*
 * Loads the Master Modbus main module from a library file in the application's base directory and
 * resolves it as an IModule.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using System;
using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    internal sealed class MasterModbusModuleLoader
    {
        private const string MasterModuleFileName = "MasterModbus.Main.dll";

        public static IModule LoadMainModule()
        {
            // The path is built from the application's base directory, not the current working
            // directory, so the result does not depend on where the process was started.
            var messageBoxPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MasterModuleFileName);

            return ModuleLoader.Resolve<IModule>(messageBoxPath, "MasterModbus.Main.MasterModule");
        }
    }
}
