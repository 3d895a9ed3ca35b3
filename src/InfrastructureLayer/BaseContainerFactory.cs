/*
 * Base for the factories that build the editor control for a drawing document, and home of the
 * shared helper that builds one drawing view. CreateView creates a simulation component and an
 * element-update service, then picks the view presenter by the device family's VersionContainers
 * value. It builds the DrawingView with that presenter, registers the update service on the view
 * and only then initializes it. Values 0 and 1 get the first-generation presenter, 2 gets the
 * ContainersVer2 presenter with network-variable handling, and any other value throws
 * NotSupportedException while the view is being built.
 */
using CommandProcessor;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Helper;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer
{
    abstract class BaseContainerFactory
    {
        /// <summary>
        /// Each call returns a new facade for the given device.
        /// </summary>
        protected IGeneratorFacade CreateGeneratorFacade(DeviceDescription deviceDescription)
        {
            return new GeneratorFacade(deviceDescription);
        }

        /// <summary>
        /// Создать контрол.
        /// </summary>
        /// <param name="doc">Документ.</param>
        /// <param name="presenter">Презентер.</param>
        /// <param name="eventAggregator">Сервис сообщений.</param>
        /// <param name="simulatorSettings">Настройки симуляции.</param>
        /// <param name="simulationVariableRepository">Репозиторий переменных.</param>
        /// <param name="compilerFactoryResolver">Провайдер фабрик компиляторов.</param>
        /// <param name="deviceAdjustmentOptionsRepo">Репозиторий настроек внешнего вида контролов.</param>
        /// <param name="drawingDocumentRepository">Репозиторий документов.</param>
        /// <param name="clipboardTool">Инструмент буфера обмена.</param>
        /// <param name="deviceTargetRepository">Репоизиторий целей.</param>
        /// <returns>Контрол.</returns>
        internal abstract Control Create(
            DrawingDocument doc,
            FormPresenter presenter,
            DebuggingSettingsViewModel simulatorSettings,
            IEventAggregator eventAggregator,
            ISimulationVariableRepository simulationVariableRepository,
            CompilerFactoryProvider compilerFactoryResolver,
            IProjectSettingsModelRepository deviceAdjustmentOptionsRepo,
            IDrawingDocumentRepository drawingDocumentRepository,
            IClipboardTool clipboardTool,
            IDeviceTargetRepository deviceTargetRepository);

        protected static DrawingView CreateView(
            string name,
            IFormView  mainForm,
            DrawingDocument document,
            ILibraryFactory libraryFactory,
            ISimulationVariableRepository simulationVariableRepository,
            IProjectSettingsModelRepository deviceAdjustmentOptionsRepo,
            IElementMouseActionService elementMouseActionService,
            IClipboardTool clipboardTool,
            IDrawingDocumentRepository drawingDocumentRepository,
            IDeviceTargetRepository deviceTargetRepository,
            IEventAggregator eventAggregator = null)
        {
            // When no aggregator is given an empty one is used, so a view created without one
            // still gets a simulation component.
            var simulation = new SimulationComponent(new RegisterMouseActionService(),
                eventAggregator ?? new EmptyEventAggregator(),
                simulationVariableRepository,
                elementMouseActionService);

            // One instance is shared by the copy-paste tool and the view's service manager.
            var elementsUpdateService = new VisualyUpdateElementsService();

            // Runs once, as the DrawingView constructor argument below, and reads the macro target
            // from the main form's presenter.
            IDrawingViewPresenter CreateDrawingViewPresenter()
            {
                // Both macro services are built from the macro target's device description, not
                // from the document's own.
                var getAllowedTypesService = new GetAllowedTypeNamesForMacroCreatingService(mainForm.Presenter.GetMacroTarget().GetDeviceDescription());

                var genMacroService = new GenerateMacroFromSelectionService(document,
                    mainForm.SerializationPresenter,
                    mainForm.Presenter.GetMacroTarget().GetDeviceDescription(),
                    mainForm.InitializeElementService,
                    getAllowedTypesService);

                var prgrsFrm = new ShowProgressForm(mainForm, null);

                // Versions 0 and 1 share the first-generation presenter.
                if (document.DeviceDescription.DeviceFamily.VersionContainers >= 0
                    && document.DeviceDescription.DeviceFamily.VersionContainers < 2)
                {
                    return new Adapters.DrawingViewPresenter(
                        simulation,
                        new CopyPasteTool(elementsUpdateService, clipboardTool, drawingDocumentRepository),
                        genMacroService,
                        deviceTargetRepository,
                        clipboardTool,
                        prgrsFrm,
                        deviceAdjustmentOptionsRepo);
                }

                // Version 2 adds a handler for network variable events, built from the mapping
                // parameters and a text check against the device's code page.
                if (document.DeviceDescription.DeviceFamily.VersionContainers == 2)
                {
                    return new Adapters.ContainersVer2.DrawingViewPresenter(
                        new NetworkVariableEventsHandler(new Adapters.ContainersVer2.MappingParameterRepository(deviceAdjustmentOptionsRepo), new ApplicationLayer.Services.ValidateTextByCodePageService(document.DeviceDescription.CodePage)),
                        simulation,
                        new CopyPasteTool(elementsUpdateService, clipboardTool, drawingDocumentRepository),
                        genMacroService,
                        deviceTargetRepository,
                        clipboardTool,
                        prgrsFrm,
                        deviceAdjustmentOptionsRepo);
                }

                // Negative values and values above 2 end here.
                throw new System.NotSupportedException();
            }


            var view = new DrawingView(CreateDrawingViewPresenter(), mainForm, document, libraryFactory, elementMouseActionService)
            {
                Name = name,
                Dock = DockStyle.Fill,
            };

            // The same update service the copy-paste tool received goes onto the view, and this
            // happens before Initialize runs.
            view.ServiceManager.AddService(elementsUpdateService);

            view.Initialize();

            return view;
        }
    }
}
