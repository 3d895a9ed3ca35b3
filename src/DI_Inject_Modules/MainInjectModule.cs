/*
 * Registers the application's services with Ninject when the kernel loads this module.
 * Repositories, the main form and several managers are singletons, so every consumer shares one
 * instance per kernel. Bindings without a scope, like the presenter factories and dialogs, follow
 * Ninject's default transient scope and give a new object per request. The command-line arguments
 * passed to the constructor are wrapped once into a constant CommandLineParser. The content client
 * and analytics bindings choose their implementation at resolution time.
 */
using System;
using ContentUpdater;
using Ninject.Modules;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.DI_Inject_Modules
{
    internal sealed class MainInjectModule : NinjectModule
    {
        /// <summary>
        /// Kept only until Load runs, where it feeds the CommandLineParser constant.
        /// </summary>
        private readonly string[] _commandLineArgs;

        public MainInjectModule(string[] commandLineArgs)
        {
            _commandLineArgs = commandLineArgs;
        }

        public override void Load()
        {
            Bind<RunProjectJsonConverter>().ToSelf().InTransientScope();

            Bind<IUtilitiesPacketRepository>().To<UtilitiesPacketRepository>().InSingletonScope();
            Bind<IShowViewServices>().To<ShowViewServicesProvider>();
            Bind<IDynamicInOutProxy>().To<DynamicInOutProxy>();
            Bind<IDeviceSettingsPresenterFactory>().To<DeviceSettingsPresenterBuilder>();
            Bind<FunctionRepository>().ToSelf().InSingletonScope();
            Bind<IProjectSettingsModelRepository>().To<ProjectSettingsModelRepository>().InSingletonScope();
            Bind<IMappingParameterRepository>().To<MappingParameterRepository>().InSingletonScope();
            Bind<IDeviceExtensionTargetRepository>().To<DeviceExtensionTargetRepository>().InSingletonScope();
            Bind<DrawingDocumentRepository>().ToSelf().InSingletonScope();
            Bind<ISimulationVariableRepository>().To<SimulationVariableRepository>().InSingletonScope();
            Bind<IReadFromFileService>().To<ReadFromFileService>().InTransientScope();
            Bind<IReadDevicePacketFileService>().To<ReadDevicePacketFileService>().InTransientScope();
            Bind<IRunProgramBuilderFile>().To<RunProgramBuilderFile>().InTransientScope();
            Bind<FormPresenterFactory>().ToSelf();
            Bind<IAddOnsInstaller>().To<AddOnsInstaller>();
            Bind<IAddOnsInstallerFacade>().To<AddOnsInstallerFacade>();
            Bind<DeviceParameterFactory>().ToSelf();
            // The parser is created during Load, not on first request, so every consumer receives
            // this same object.
            Bind<CommandLineParser>().ToConstant(new CommandLineParser(_commandLineArgs));
            Bind<IDevicesPasswordRepository>().To<DevicesPasswordRepository>().InSingletonScope();
            Bind<IShowProgrammingViewService>().To<ShowProgrammingViewService>().InSingletonScope();
            Bind<IDeviceTargetRepository>().To<DeviceTargetRepository>().InSingletonScope();
            Bind<IDescriptionItemRepository>().To<DescriptionItemFileRepository>().InSingletonScope();
            Bind<IContainerTemplateRepository>().To<ContainerTemplateRepository>().InSingletonScope();
            Bind<ShowComponentManager>().ToSelf().InSingletonScope();
            Bind<Form1>().ToSelf().InSingletonScope();
            Bind<AddOnsInstaller>().ToSelf().InSingletonScope();
            Bind<OlderVersionInstalledPluginResolver>().ToSelf().InSingletonScope();
            // Content.config is expected beside the executing assembly; a null directory makes
            // Load itself throw InvalidOperationException.
            string pathToConfig = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ??
                throw new System.InvalidOperationException(), "Content.config");
            // No scope is set, so each resolution creates a client and blocks on the factory
            // task's Result until it completes.
            Bind<IContentClient>().ToMethod(c =>
                ContentClientFactory.CreateClient(pathToConfig, new System.IO.DirectoryInfo(NativeMethods.AddOnDirectoryFullPath)).Result);
            Bind<DomainLayer.Interfaces.IPluginManagerDialog>().To<PluginManagerDialog>();
            // GoogleAnalytics is handed only to CombinedAnalyticsDecorator and is shared as one
            // singleton.
            Bind<IAnalytics>().To<GoogleAnalytics>().WhenInjectedInto<CombinedAnalyticsDecorator>().InSingletonScope();
            // Every other IAnalytics request, including a direct kernel request with no target,
            // gets the decorator. Excluding targets declared on the decorator itself keeps it from
            // being injected into its own constructor.
            Bind<IAnalytics>().To<CombinedAnalyticsDecorator>().When(x => 
                x.Target == null || x.Target.Member.ReflectedType != typeof(CombinedAnalyticsDecorator)
            );
        }
    }
}
