/*
 * Builds the editing control for a macro document, and doc must be a Macro or the casts throw. It
 * sets the document's compiler factory, then creates a main view and a duplicate view that share
 * one simulation service, mouse action service and library factory. Both views are wrapped in a
 * ContainerScheme. Save and plug-sync commands are added to both toolbars, the save command is
 * registered with the global command manager, and registration is undone when the container is
 * disposed.
 */
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using System.Linq;
using System.Windows.Forms;

using Program = ProgramRelayFBD.Program;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class MacroContainerFactory : BaseContainerFactory
    {
        internal override Control Create(
            DrawingDocument doc,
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
            IFormView mainForm = presenter.View;
            var description = doc.DeviceDescription;
            // The generator facade built from the device description is only used to create the
            // macro compiler factory.
            var generatorFacade = CreateGeneratorFacade(description);
            doc.CompilerFactory = compilerFactoryProvider.CreateForMacro(mainForm, generatorFacade);
            var variableRepository = new VariablesWatchViewModel();
            var simulationService = new DrawingSimulationService(simulatorSettings, variableRepository, mainForm.GetSimulatorDateTimeProvider(), mainForm, presenter);
            // The registration callback below checks that this service resolves before trusting
            // doc.IsModified.
            var modifiedService = new ModifiedService(doc, new[] { mainForm });
            doc.ServiceManager.AddService(modifiedService);
            var mouseActionService = new EditorModeMouseActionService(presenter, projectSettingsModelRepo);
            var defaultLibraryFactory = new LibraryDefaultFactory(mainForm.LibraryPresenter, new MacroLibraryGroupFactory(mainForm.LibraryPresenter));
            var main = CreateView(Owen.ExternalInterfaces.Properties.Resources.MainView, mainForm, doc, defaultLibraryFactory, simulationVariableRepository, 
                projectSettingsModelRepo, mouseActionService, clipboardTool, drawingDocumentRepository, deviceTargetRepository);
            // The same simulation service instance goes to both views, so they share simulation
            // state.
            main.ServiceManager.AddService(simulationService);
            var duplicate = CreateView(Resources.DuplicateView, mainForm, doc, defaultLibraryFactory, simulationVariableRepository, 
                projectSettingsModelRepo, mouseActionService, clipboardTool, drawingDocumentRepository, deviceTargetRepository);
            duplicate.ServiceManager.AddService(simulationService);
            var container = new ContainerScheme(new DrawingView[] { main, duplicate }, 
                presenter.View, simulatorSettings, variableRepository);
            NCommand saveCommand = CreateSaveCommand(presenter, mainForm, doc);
            NCommand syncCommand = CreateSyncCommand((Macro)doc);
            var commandManager = Program.CommandsManager;
            var commands = new System.Collections.Generic.List<NCommand>();
            var documentContextCommands = MacroContextCommandFactory.GetDocumentContextCommands(doc).ToArray();
            // The same command instances go to both toolbars. The existing first command starts a
            // group, so a separator falls after the inserted save command; context commands and
            // the sync command are appended.
            foreach (NCommandCollection commandCollection in new[] { container.MainToolbar.Commands, container.DuplicateToolbar.Commands })
            {
                commandCollection[0].Properties.BeginGroup = true;
                commandCollection.Insert(0, saveCommand);
                // This adds once per toolbar, so the list holds the save command twice and is what
                // gets registered.
                commands.Add(saveCommand);
                commandCollection.AddRange(documentContextCommands);
                commandCollection.Add(syncCommand);
            }   
            commandManager.RegisterCommands(commands, registeredCommands =>
            {
                // Registered commands are enabled only when the ModifiedService resolves and the
                // document is modified. The sync check state is refreshed from the document, and
                // only the main toolbar is repainted.
                bool isModified = doc.GetServiceOfType(typeof(ModifiedService)).Status == Nevron.Dom.ServiceStatus.ResolveSuccessful && doc.IsModified;
                foreach (var command in registeredCommands)
                {
                    command.Enabled = isModified;
                }
                syncCommand.Checked = ((Macro)doc).OrderPlugsByPosition;
                container.MainToolbar.Refresh();
            });
            // Deregistering on dispose stops the global manager from updating commands of a closed
            // container.
            container.Disposed += (_, __) => commandManager.DeregisterCommands(commands);
            return container;
        }

        /// <summary>
        /// Toggles OrderPlugsByPosition and mirrors the new value onto the first command of the
        /// context.
        /// </summary>
        private static NCommand CreateSyncCommand(Macro document)
        {
            var context = new NCommandContext()
            {
                Properties =
                {
                    TooltipText = Resources.SynchronizeDescription,
                    Text = Resources.Synchronize,
                    ImageInfo = { Image = Resources.SyncPlugs_16 }
                }
            };
            context.Executed += (_, args) =>
            {
                document.OrderPlugsByPosition = !document.OrderPlugsByPosition;
                args.Context.GetCommands().First().Checked = document.OrderPlugsByPosition;
            };
            var command = context.CreateCommand();
            command.Checked = document.OrderPlugsByPosition;
            return command;
        }

        private static NCommand CreateSaveCommand(
            FormPresenter presenter, IFormView mainForm, DrawingDocument doc)
        {
            var context = new NCommandContext()
            {
                Properties =
                {
                    TooltipText = Owen.ExternalInterfaces.Properties.Resources.String6,
                    ImageInfo = { Image = Resources.Save_16 }
                }
            };
            context.Executed += (_, args) =>
            {
                // The command disables itself before saving; the registration callback re-enables
                // it once the document is modified again. Inputs and outputs are synchronized
                // before the first IDocumentContainer view is saved, and any failure is shown in a
                // message box owned by the main window.
                args.Context.SetEnabled(false);
                ((Macro)doc).SynchronizeInputOutput();
                presenter.View.SaveView(
                    doc.Views.OfType<IDocumentContainer>().FirstOrDefault()).HandleException(ex =>
                        MessageBoxEx.Show(ex.ToString(), Brand.Current.AppTitle,
                            MessageBoxButtons.OK, OwenSystemImages.Exclamation, mainForm.Window, null));
            };
            return context.CreateCommand();
        }
    }
}
