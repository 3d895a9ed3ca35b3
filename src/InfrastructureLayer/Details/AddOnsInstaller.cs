#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Properties;

using CommandProcessor;
using Owen.ExternalInterfaces;

using AddOn.Messages.Commands;
using AddOn.Messages.CommandResults;
using Owen.General;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class AddOnsInstaller : IAddOnsInstaller, IDisposable
    {
        #region Fields

        [ImportMany] private List<Lazy<IAddOnModule, IAddOnExportMetadata>>? _addOnList;
        [ImportMany] private List<Lazy<ICommandProcessor>>? _addOnByServiceBusList;
        private const string _runtimeCopySuffix = "_rtc_";
        private string? _runTimeDir;
        private readonly OlderVersionInstalledPluginResolver _versionResolver;

        #endregion

        #region Constructors

        public AddOnsInstaller(OlderVersionInstalledPluginResolver versionResolver)
        {
            _versionResolver = versionResolver;
        }

        #endregion

        #region Methods

        public async Task<IEnumerable<NCommand>> LoadDeviceAddOns(CompositionContainer compositionContainer, IWin32Window owner)
        {
            var addonsDirectory = new DirectoryInfo(NativeMethods.AddOnDirectoryFullPath);

            try
            {
                await TaskExtension.WithAggregatedExceptions(_versionResolver.Resolve());
                _runTimeDir = NativeMethods.AddOnDirectoryFullPath + _runtimeCopySuffix + Process.GetCurrentProcess().Id;
                addonsDirectory.DirectoryCopy(_runTimeDir, true);
                Directory.GetDirectories(_runTimeDir).ToList().ForEach(d => (compositionContainer.Catalog as AggregateCatalog)?.Catalogs.Add(new DirectoryCatalog(d)));
                compositionContainer.ComposeParts(this);
            }
            catch (DirectoryNotFoundException)
            {
                return Enumerable.Empty<NCommand>();
            }
            catch (CompositionException ex)
            {
                Trace.WriteLine(ex.Message);
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw new UnauthorizedAccessException(
                    string.Format(Resources.PluginAccessError, addonsDirectory));
            }
            return GetCommands(owner);
        }

        public void Dispose()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(_runTimeDir) && Directory.Exists(_runTimeDir))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        Arguments = $"{Process.GetCurrentProcess().Id} \"{_runTimeDir}\"",
                        FileName = "AddonCleanUp.exe"
                    });
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                Trace.WriteLine(ex.Message);
#endif
            }
        }

        private static AddOnMenuItem From(GetMenuItemResult result, ICommandProcessor addOnCommandProcessor)
        {
            return new AddOnMenuItem(new ActionCommand(
                    () =>
                    {
                        var executeResult = addOnCommandProcessor.Handle(new ExecuteCommand(result.CommandUId, Assembly.GetExecutingAssembly().GetName().Version));

                        switch (executeResult)
                        {
                            case ErrorResult { Exception:OperationCanceledException}:
                                throw new OperationCanceledException(Resources.OperationCanceled);
                            case ErrorResult { } errorResult:
                                throw new ContractException(errorResult.Exception);
                            case SuccessfulWithMessageResult { } withMessageResult:
                                MessageBoxEx.Show(withMessageResult.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information);
                                break;
                            case SuccessfulResult:
                                //do nothing
                                break;
                            default: throw new NotSupportedException();
                        }
                    }),
                result.Title,
                result.Description);
        }

        private IEnumerable<NCommand> GetCommands(IWin32Window owner)
        {
            if (_addOnByServiceBusList.Count <= 0)
            {
                yield break;
            }

            foreach (var processor in _addOnByServiceBusList)
            {
                var menuCommandResult =
                    processor.Value.Handle(new GetMenuItemCommand()).ThrowIfCommandExecutedWithException()
                        .As<GetMenuItemResult>();
                yield return ContextCommandFactory.GetCommandFromDescription(From(menuCommandResult, processor.Value), owner);
            }
        }

        #endregion
    }
}
