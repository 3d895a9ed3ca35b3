/*
 * Builds the main scheme editor for a project. It assembles the generator and presenter facades,
 * assigns the project's compiler factory, loads the visualization module when the device family
 * has one, and creates a simulation service and a modified-tracking service. Two drawing views
 * over the same project, a main one and a duplicate, come from CreateView and share the library
 * factory, mouse action service and simulation service. Both go into the ContainerScheme that is
 * returned. While that scheme lives, removing a variable from the project also drops it from the
 * simulator watch list and from remote devices.
 */
using System;
using System.Windows.Forms;
using CommandProcessor;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay.Helper;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.Presenters;
using Nevron.Diagram;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer
{
    sealed class MainContainerFactory : BaseContainerFactory
    {
        internal override Control Create(DrawingDocument project,
            FormPresenter presenter,
            DebuggingSettingsViewModel simulatorSettings,
            IEventAggregator eventAggregator,
            ISimulationVariableRepository simulationVariableRepository,
            CompilerFactoryProvider compilerFactoryProvider,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IDrawingDocumentRepository drawingDocumentRepository,
            IClipboardTool clipboardTool,
            IDeviceTargetRepository deviceTargetRepository)
        {
            var mainForm = presenter.View;
            var deviceDescription = presenter.GetDeviceDescription();

            var generatorFacade = CreateGeneratorFacade(deviceDescription);

            var moduleParamsResolver = new DeviceModuleParametersResolver();

            // Combines the form presenter, project, parameter resolver and generator facade; it is
            // passed to the compiler factory below.
            var fromPresenter = new MainPresenterFacade(presenter,
                project,
                moduleParamsResolver,
                generatorFacade,
                projectSettingsModelRepo);

            var libraryFactory = new LibraryDefaultFactory(mainForm.LibraryPresenter, new MacroLibraryGroupFactory(mainForm.LibraryPresenter));

            // The compiler factory is created for this project and receives the same generator
            // facade as the presenter facade.
            project.CompilerFactory = compilerFactoryProvider.CreateForProject(deviceDescription, fromPresenter, mainForm, generatorFacade);

            // The module is loaded by assembly file and type name, only for device families that
            // report one.
            if (deviceDescription.DeviceFamily.HasVisualizationModule())
            {
                presenter.LoadVisualizationModule("AQteck.Visualization.dll", "AQteck.Visualization.VisualizationAdapter");
            }

            var variablesWatchViewModel = new VariablesWatchViewModel();
            // This single simulation service is registered on both views below.
            var simulatorService = new DrawingSimulationService(
                simulatorSettings,
                variablesWatchViewModel,
                mainForm.GetSimulatorDateTimeProvider(),
                mainForm,
                presenter);

            // Built for the project with the main form as its only entry, and registered on the
            // project's service manager.
            var modifiedService = new ModifiedService(project,new[] { mainForm });
            project.ServiceManager.AddService(modifiedService);

            var elementMouseActionService = new EditorModeMouseActionService(presenter, projectSettingsModelRepo);

            var mainView = CreateView(Owen.ExternalInterfaces.Properties.Resources.MainView,
                mainForm,
                project,
                libraryFactory,
                simulationVariableRepository,
                projectSettingsModelRepo,
                elementMouseActionService,
                clipboardTool,
                drawingDocumentRepository,
                deviceTargetRepository,
                eventAggregator);
            mainView.ServiceManager.AddService(simulatorService);

            // The duplicate view gets no event aggregator, so CreateView gives its simulation
            // component an empty one.
            var duplicateView = CreateView(
                Properties.Resources.DuplicateView,
                mainForm,
                project,
                libraryFactory,
                simulationVariableRepository,
                projectSettingsModelRepo,
                elementMouseActionService,
                clipboardTool,
                drawingDocumentRepository,
                deviceTargetRepository);
            duplicateView.ServiceManager.AddService(simulatorService);

            var removeVariableFromRemoteDevice = new RemoveVariableFromRemoteDevice(new RemoteSlaveDeviceModelRepository(projectSettingsModelRepo));
            // The handler is a local function that captures simulatorService and
            // removeVariableFromRemoteDevice; the subscription is removed when the container is
            // disposed.
            project.ManagerInfoVariables.VariableInfoRemoved += ManagerInfoVariablesOnVariableInfoRemoved;

            var containerScheme = new ContainerScheme(new[] {mainView, duplicateView}, mainForm, simulatorSettings, variablesWatchViewModel);
            containerScheme.Disposed += ContainerSchemeOnDisposed;

            return containerScheme;

            // Detaches the project event so that it no longer reaches the services of a disposed
            // container.
            void ContainerSchemeOnDisposed(object sender, EventArgs eventArgs)
            {
                project.ManagerInfoVariables.VariableInfoRemoved-= ManagerInfoVariablesOnVariableInfoRemoved;
            }

            // Each removed variable leaves the watch list first and is then removed from remote
            // devices through the repository built from project settings.
            void ManagerInfoVariablesOnVariableInfoRemoved(object argSender, System.Guid variableId)
            {
                simulatorService.RemoveVariableFromWatchList(variableId);
                removeVariableFromRemoteDevice.Remove(variableId);
            }
        }
    }
}
