/*
 * Lazily loads the interface modules available to the current device. It reads the RS-485
 * interface descriptions from the device family, resolves a factory from each description's
 * library and class name, and asks that factory to create a module bound to the host. The
 * resulting list is built on the first request and cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	public sealed class InterfaceModulesProxy
	{
		private List<IInterfaceModule> _interfaces;
		private readonly IModuleInterfaceHost _interfaceModuleHost;

		public InterfaceModulesProxy(IModuleInterfaceHost interfaceModuleHost)
		{
			_interfaceModuleHost = interfaceModuleHost ?? throw new ArgumentNullException(nameof(interfaceModuleHost));
		}

		internal IEnumerable<IInterfaceModule> GetModuleInterfaces()
		{
			// The query is materialized into a list once, so the factories are resolved and the
			// modules are created only on the first call.
			return _interfaces ?? (_interfaces = new List<IInterfaceModule>(LoadInterfaceModules(_interfaceModuleHost)));
		}

		private static IEnumerable<IInterfaceModule> LoadInterfaceModules(IModuleInterfaceHost host)
		{
			return from di in GetRs485InterfaceDescriptions(host)
				let factory = ResolveModuleFactory(di)
				select factory.CreateInterfaceModule(di, host);
		}

		private static IEnumerable<Rs485InterfaceDescription> GetRs485InterfaceDescriptions(IModuleInterfaceHost host)
		{
			var deviceFamily = host.GetDeviceDescription().DeviceFamily;
			// Only these two device families are handled; any other family throws
			// NotSupportedException when the modules are first loaded.
			return deviceFamily switch
			{
				DefaultSystem defaultSystem => defaultSystem.DeviceInterfaces,
				Series200System series200System => series200System.DeviceInterfaces,
				_ => throw new NotSupportedException()
			};
		}

		internal static IInterfaceModuleFactory ResolveModuleFactory(Rs485InterfaceDescription deviceInterface)
		{
			// The library path is resolved relative to the application's base directory.
			var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, deviceInterface.Library);
			return ModuleLoader.Resolve<IInterfaceModuleFactory>(path, deviceInterface.ClassName);
		}
	}
}
