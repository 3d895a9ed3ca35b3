/*
 * Loads input/output module plug-ins with MEF from the InputOutputModules directory and hands out
 * instances by module and company name. The first GetModule call composes a container that exports
 * the given host and fills _modules with lazy exports. Later calls reuse that container, so a
 * later host is only used to initialize modules first created during that call. Each module is
 * initialized once, when its lazy value is first created, and Dispose releases the container once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;

using ProgramRelayFBD.ApplicationLayer;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Proxies
{
	/// <summary>
	/// Подключение внешних библиотек.
	/// </summary>
	sealed class DynamicInOutProxy : IDynamicInOutProxy, IDisposable
	{
		internal const string ModulePath = @"InputOutputModules";

		[ImportMany]
		IEnumerable<Lazy<IInputOutputModule, IExportMetadata>> _modules;

		CompositionContainer _compositionContainer;

		bool _disposed;

		public IInputOutputModule GetModule(IExportMetadata exportData, IModuleHost host)
		{
			return this.GetModule(exportData.ModuleName, exportData.Company, host);
		}

		public IInputOutputModule GetModule(string moduleName, string companyName, IModuleHost host)
		{
			Compose(host);

			// Names compare case-insensitively, and the company may equal either the current or
			// the old company name in the export metadata; the first matching export wins.
			var lazyModule = _modules.FirstOrDefault(
				item =>
					{
						var metadata = item.Metadata;
						return String.Equals(metadata.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase) &&
									(
										string.Equals(metadata.Company, companyName, StringComparison.OrdinalIgnoreCase) ||
										string.Equals(metadata.Company_old, companyName, StringComparison.OrdinalIgnoreCase)
									);
					});
			if (lazyModule == null)
			{
				throw new DllNotFoundException(string.Format(Resources.ModuleNotFound,moduleName));
			}

			// Initialize runs only when the lazy value is first created; an already created module
			// is returned as is, even to a different host.
			if (lazyModule.IsValueCreated)
			{
				return lazyModule.Value;
			}

			var module = lazyModule.Value;
			module.Initialize(host);
			return module;
		}

		void Compose(IModuleHost host)
		{
			if (_compositionContainer != null)
			{
				return;
			}

			var catalog = new AggregateCatalog();
			_compositionContainer = new CompositionContainer(catalog);
			AttributedModelServices.ComposeExportedValue(_compositionContainer, host);
			
			try
			{
				// Adding the directory catalog or composing can fail, for instance when the folder
				// is missing or an import cannot be satisfied; composition errors are traced
				// before the rethrow.
				catalog.Catalogs.Add(new DirectoryCatalog(ModulePath));
				AttributedModelServices.ComposeParts(_compositionContainer, this);
			}
			catch (Exception ex)
			{
				if (ex is CompositionException)
				{
					Trace.WriteLine(ex.Message);
				}
				// Rethrown after the container is released, so a later call composes again.
				_compositionContainer.Dispose();
				catalog.Dispose();
				_compositionContainer = null;
				throw;
			}
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			
			// Repeated calls do nothing, and a proxy that never composed has no container to
			// release.
			_compositionContainer?.Dispose();
			_disposed = true;
		}
	}
}
