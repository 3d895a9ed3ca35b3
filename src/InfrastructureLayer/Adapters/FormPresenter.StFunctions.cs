/*
 * Hooks ST function compilation into domain events for the current device, and removes the
 * "Usages" dock panel. StartToAnalizeStFunctionComponents first checks the device description
 * against the ST support specification. If the device is supported, it registers two handlers: one
 * for build-start events, and one for compilation-start events that runs a shared compile service.
 * Their removers are merged into the one passed in, so a single returned remover can unregister
 * everything. UnregisterUsagesPanel closes, unregisters and disposes the panel only if it exists.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands,
        INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo,
        Owen.ExternalInterfaces.Interfaces.IProjectModifier, IShowingMessage, IMacroesLoader, IMainPresenter,
        ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter,
        IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
    {
        private DomainEvents.DomainEventRegistrationRemover StartToAnalizeStFunctionComponents(
            IDomainEventHandler<StFunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
            ICompiledFunctionRepository compiledFunctionRepo,
            DomainEvents.DomainEventRegistrationRemover registrationRemover)
        {
            if (!StSupportedSpecification.Instance.IsSatisfied(_currentDeviceDescription))
                return registrationRemover;  //для неподдерживаемых устройств не надо проводить компиляцию
            // One service instance is created here and captured by the handler lambda, so every
            // later CompilationStartedEvent reuses it.
            var compileAllFunctions = new CompileAllFunctionsService(_stContextProcessor);
            // Union yields a combined remover, and callers must keep the returned one to be able
            // to unregister these two handlers.
            return registrationRemover
                .Union(DomainEvents.RegisterHandler<StFunctionBuildingStartedEvent>(stFunctionBuildingEventHandler.Handle))
                .Union(DomainEvents.RegisterAsyncHandler<ProgramRelayFBD.DomainLayer.Events.CompilationStartedEvent>(ev => HandleCompilationStartedEvent(ev, compileAllFunctions, compiledFunctionRepo)));
        }


        private static Task HandleCompilationStartedEvent(ProgramRelayFBD.DomainLayer.Events.CompilationStartedEvent ev,
            CompileAllFunctionsService compileAllFunctions, ICompiledFunctionRepository compiledFunctionRepo)
        {
            compileAllFunctions.Compile(ev.LogicGenerator, compiledFunctionRepo);
            // Compilation has already finished by this point, so the returned task is already
            // complete.
            return Task.FromResult(false);
        }

        private void UnregisterUsagesPanel()
        {
            var usagesPanel = ((IDockManagerContainer)_view).DockManager.GetPanelByKey("Usages");
            // Null means no panel is registered under the "Usages" key, and the method then does
            // nothing.
            if (usagesPanel != null)
            {
                usagesPanel.Close();
                ((IDockManagerContainer)_view).DockManager.UnregisterDockPanel(usagesPanel);
                usagesPanel.Dispose();
            }
        }
    }
}
