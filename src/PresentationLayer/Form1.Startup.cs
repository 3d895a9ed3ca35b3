/*
 * Builds and starts the main editor window. The constructor receives repositories and services,
 * builds the library, serialization and main presenters around shared objects (the event
 * aggregator, the ST context proxy, the dock manager facade), and wires panels, toolbars, the time
 * simulator status panel and presenter events. OnLoadForm finishes setup: it applies the skin,
 * loads device targets and add-on commands off the UI thread, builds the status panel menu and the
 * View panel commands, then asks the command-line parser to run its loaded-UI commands, checks for
 * updates and starts device discovery. The actions registered with the parser in the constructor
 * capture this form and run later.
 */
using AQteck.MessageBox;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Exceptions;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.PresentationLayer.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.DeviceModules;
using WindowState = System.Windows.Forms.FormWindowState;

namespace ProgramRelayFBD.PresentationLayer
{
    public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, Owen.ExternalInterfaces.IModifiedEventHandler,
        IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView,
        IManagerHelloWindow, IProgress<Tuple<int, object>>, Owen.ExternalInterfaces.IDeviceDescriptor
    {
        /// <summary>
        /// Runs the parameterless constructor first, then builds the presenters. Only
        /// readFromFileService is checked for null. The other arguments are stored or used as
        /// given.
        /// </summary>
        public Form1(CommandLineParser commandLineParser, FormPresenterFactory presenterFactory, FunctionRepository stFunctionRepository,
            IProjectSettingsModelRepository projectSettingsModelRepo, DrawingDocumentRepository drawingDocumentRepo,
            IDeviceTargetRepository deviceTargetRepo, ProgramRelayFBD.DomainLayer.ContainersVer2.IDeviceExtensionTargetRepository deviceExtensionTargetRepo,
            ProgramRelayFBD.DomainLayer.ContainersVer2.IContainerTemplateRepository containerTemplateRepository,
            ProgramRelayFBD.DomainLayer.ContainersVer2.IDescriptionItemRepository descriptionItemRepository,
            IShowProgrammingViewService showProgrammingViewService, ShowComponentManager showComponentManager,
            ProgramRelayFBD.ApplicationLayer.ContainersVer2.IReadFromFileService readFromFileService
        )
            : this()
        {
            // Hidden mode also hides the form in OnLoadForm, skips the progress form when opening
            // projects and skips the hello window.
            if (commandLineParser.IsHide())
                WindowState = WindowState.Minimized;

            // The device comes from the ConfigApplication singleton, so the
            // CurrentConnectionNameChanged subscription at the end attaches to that shared
            // instance.
            _device = DomainLayer.ConfigApplication.Instance.Device;
            _simulatorDateTimeProvider = new SimulatorDateTimeProvider();
            // Stores HandleProgrammingException as the message delegate, so callers of
            // _messageSender reach that handler.
            _messageSender = HandleProgrammingException;

            // The image list and the property grid context menu are created with this container,
            // so they belong to it.
            components = new System.ComponentModel.Container();

            _variablesPanel = new NDockingPanel
            {
                SizeInfo = new NSizeInfo
                {
                    PrefferedSize = new Size(216, 214)
                }
            };

            helpProvider = new HelpProvider();
            // Captures the UI thread's scheduler. TaskScheduler.FromCurrentSynchronizationContext
            // throws when no synchronization context is installed, so this must run on the UI
            // thread.
            _currentTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _updateToolbarService = new UpdateToolbarService();

            _commandLineParser = commandLineParser;
            _initializeElementService = new InitializeElementService(drawingDocumentRepo);
            _drawingDocumentRepo = drawingDocumentRepo;
            _deviceTargetRepo = deviceTargetRepo;
            _showComponentManager = showComponentManager;
            _readFromFileService = readFromFileService ?? throw new ArgumentNullException(nameof(readFromFileService));

            // The same error output object feeds the event aggregator and, further down, the error
            // message service given to the serialization presenter.
            DefaultErrorStreamOut errorStreamOut = new DefaultErrorStreamOut(Window);
            _eventAggregator = new CommandProcessor.EventAggregator(errorStreamOut, null);
            _stContextProcessorProxy = new StContextProcessorProxy(_eventAggregator);

            var commandFactory = new InfrastructureLayer.Details.ContextCommandFactory(this);
            _componentsLibraryProgress = new ProgramRelayFBD.Presenters.ProgressViewModel();
            _presenterLibrary = new LibraryPresenter(this, this, libraryBrowser,
                stFunctionRepository, _stContextProcessorProxy,
                commandFactory, drawingDocumentRepo, _componentsLibraryProgress);

            var sfdShowDialog = new ShowSaveFileDialog();

            _importComponentToProjectService = new ImportComponentToProjectService(
                new MacroTemplateReader(deviceTargetRepo),
                new ApplicationLayer.OnlineResources.DeviceTemplateRepository(),
                this, _presenterLibrary, drawingDocumentRepo
            );

            // In hidden mode the plain processor is used. Otherwise it is wrapped so that opening
            // a project shows ShowProgressForm. Each branch creates exactly one processor through
            // CreateProcessor.
            IOpenProjectCommandProcessor<ApplicationLayer.ProjectSerialization.OpenProjectCommand> openProjectCommandProcessor =
                commandLineParser.IsHide()
                    ? CreateProcessor(drawingDocumentRepo, stFunctionRepository, projectSettingsModelRepo)
                    : new OpenProjectWithProgressCommandProcessor(
                        new ShowProgressForm(this, null), CreateProcessor(drawingDocumentRepo, stFunctionRepository, projectSettingsModelRepo));

            // The save-as chain runs from the save file dialog, to project serialization, to the
            // JSON writer. The same dialog instance is also given to the serialization presenter.
            var saveProjectAsCommandProcessor = new SaveProjectAsCommandProcessor(sfdShowDialog, this,
                new SerializeProjectCommandProcessor(drawingDocumentRepo, this,
                    stFunctionRepository,
                    new SaveJsonFormatProjectProcessor(drawingDocumentRepo, null)
                ));

            _serializationPresenter = new SerializationPresenter(this,
                _initializeElementService, new ShowErrorMessageWithHidingHelloWindow(errorStreamOut, this), openProjectCommandProcessor,
                deviceExtensionTargetRepo, drawingDocumentRepo,
                saveProjectAsCommandProcessor,
                new SuspendNViewSelectionService(),
                sfdShowDialog
            );

            _createStFunctionCommandContext = commandFactory.ForStFunctionCreation();
            _clickableStatusPanels = new Dictionary<Control, ActionCommandEx>();

            _showApplicationUpdates = new ShowApplicationUpdatesView(this);

            // The facade needs _variablesPanel, which is why that panel is created before it.
            // ResetLayotPanelsAsync later resets the dock layout through this facade.
            var mainFrameFacade = new MainFrameFacade(dockManager, panelLibrary, panelProperty, _variablesPanel);
            _presenter = presenterFactory.Create(this, _serializationPresenter,
                mainFrameFacade, _importComponentToProjectService,
                _deviceTargetRepo, _eventAggregator, _stContextProcessorProxy,
                containerTemplateRepository, descriptionItemRepository, drawingDocumentRepo, showProgrammingViewService);

            _variablesPanel.Text = ProgramRelayFBD.Properties.Resources.VariablesPanel;
            _variablesPanel.Key = "variablesPanel";

            _selectedCulture = GetSelectedCulture();
            // These lambdas are stored, not run, so the open-project, update-check and named-pipe
            // actions happen only when the parser executes them.
            _commandLineParser.AddOpenFileCommand(() => OpenCommandLineProjectAsync(_commandLineParser));
            _commandLineParser.AddInfoLineCommand(() => CheckUpdatesAsync());
            _commandLineParser.AddPipeLineCommand(CreateNamedPipe);
            _presenter.IsTestUpdate = _commandLineParser.IsTestUpdate();
            // The watch panel exists before the presenter events at the end of the constructor are
            // subscribed, including its Closed event.
            _watchPanel = new NDockingPanel {Text = ProgramRelayFBD.Properties.Resources.WatchPanelTitle};

            var dockManagerImageList = new ImageList(components);
            dockManagerImageList.Images.Add(ProgramRelayFBD.Properties.Resources.Lock_16);
            dockManagerImageList.ColorDepth = ColorDepth.Depth32Bit;
            this._dockManagerImageList = dockManagerImageList;

            _commandDateTime = new NControlHostCommand();
            // The panel cannot be selected and its clicks are disabled. Its only interaction is
            // the drag handled in the MouseMove handler below.
            panelTimeSimulator = new InfrastructureLayer.PresentationLayer.ClickableStatusPanel()
            {
                Dock = DockStyle.Fill,
                AutoSize = true,
                FlatStyle = FlatStyle.Flat,
                Margin = new Padding(0),
                ButtonProperties =
                {
                    TooltipInfo =
                    {
                        ContentText = ProgramRelayFBD.Properties.Resources.String203
                    }
                }, 
                Selectable = false,
                DisableClickable = true
            };
            _panelTimeSimulatorHelper = new PanelTimeSimulatorHelper(panelTimeSimulator, _simulatorDateTimeProvider);
            // A left-button drag works in two steps. The first move with the panel active applies
            // the helper offsets to the screen point, records the point and sets _wasOffSetSet.
            // The next move to a different point clears the flag and starts drag-and-drop instead.
            // For example, a move at (100,50) sets the offset, then a move to (101,50) starts the
            // drag. A repeated move at (100,50) runs the offset step again.
            panelTimeSimulator.MouseMove += (_, args) =>
            {
                // Read once per event. It is cleared after a drag starts so that the offset step
                // is skipped in the same event.
                var isActivePanel = ActiveControl == panelTimeSimulator;

                if (args.Button == MouseButtons.Left)
                {
                    var positionFromScreen = PointToScreen(args.Location);

                    if (isActivePanel && _wasOffSetSet && positionFromScreen != _lastPositionFromScreen)
                    {
                        _wasOffSetSet = false;
                        isActivePanel = false;

                        _panelTimeSimulatorHelper.StartDragDrop(out var point);
                        // The simulator clock and both tooltips are updated only when
                        // StartDragDrop returns a point. Otherwise the drag leaves the time
                        // unchanged.
                        if (point != null)
                        {
                            _simulatorDateTimeProvider.ResetTo(_panelTimeSimulatorHelper.DateTime);
                            panelTimeSimulator.ToolTipText = _panelTimeSimulatorHelper.ToolText;
                            panelTimeSimulator.ButtonProperties.TooltipInfo.ContentText = _panelTimeSimulatorHelper.ToolText;
                        }
                    }

                    if (isActivePanel)
                    {
                        var pointFromForm = positionFromScreen;
                        // The helper offsets are added to the screen position before it is passed
                        // on, and the unshifted position is what gets recorded for the next
                        // comparison.
                        pointFromForm.X += _panelTimeSimulatorHelper.X_OFFSET;
                        pointFromForm.Y += _panelTimeSimulatorHelper.Y_OFFSET;

                        _panelTimeSimulatorHelper.OnTimeSimulatorMouseMove(null, pointFromForm);
                        _lastPositionFromScreen = positionFromScreen;
                        _wasOffSetSet = true;

                        // Refreshes the time panel after every offset step, not only after a drag
                        // finishes.
                        UpdateTimePanel();
                    }
                }
            };

            _panelCommandsController = new PanelCommandsAgent();
            _watchPanelCommand = _presenter.CreateWatchPanelCommand();
            _helloFormPresenter = new HelloFormPresenter(this);

            // The hello window runs on its own background thread with the selected culture, so its
            // resource strings match the UI language. Being a background thread, it does not keep
            // the process alive on exit.
            if (!commandLineParser.IsHide())
                new Thread(ShowHelloForm) {IsBackground = true, CurrentCulture = _selectedCulture, CurrentUICulture = _selectedCulture}.Start();

            LoadConfigPanels();
            // The window icon is read from an embedded resource stream, and the stream is disposed
            // once the icon is built.
            using (var fo= Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.AQLogic_logo.ico"))
                base.Icon = new Icon(fo);

            InitializeStatusPanels();
            nCommandBarsManager1.Toolbars.Add(CreateUserFunctionsToolbar());
            nCommandBarsManager1.AllowCustomize = false;
            // Every toolbar loses its pendant command and cannot be hidden. Only toolbars whose
            // exact type is NMenuBar are also kept from floating, so subclasses do not match this
            // check.
            foreach (NDockingToolbar item in nCommandBarsManager1.Toolbars)
            {
                item.HasPendantCommand = false;
                item.AllowHide = false;
                if (item.GetType() != typeof(NMenuBar))
                    continue;

                item.CanFloat = false;
            }

            toolbarSimulator.Commands.Add(_watchPanelCommand);
            InitializeMenuCommands();
            _pluginsCommand.Click += OnPluginDialogCommand;
            _pluginsGroupCommand.Commands.Add(_pluginsCommand);

            ContextMenuStrip contextMenu = new ContextMenuStrip(components);

            var menuItem = new ToolStripMenuItem(ProgramRelayFBD.Properties.Resources.String585, null, new EventHandler(OnResetProperty));
            contextMenu.Items.Add(menuItem);
            propertyGrid.ContextMenuStrip = contextMenu;
            // The enabled state is recomputed each time the menu opens. Reset is off when the
            // selected object is an IModifiedProperty or an IDisplayControl.
            contextMenu.Opening += (a, e) => menuItem.Enabled = !(propertyGrid.SelectedObject is IModifiedProperty || propertyGrid.SelectedObject is IDisplayControl);

            Program.CommandsManager.AddCollection(new Managers.CommandCollection(false), OnCommandsCollectionChanged);

            InitializeBindings();
            // The registered cleanup clears the grid selection and the active document, turns off
            // tab stops on the status strip and disables the command bars.
            Managers.DisposedComponent.Register(this, () =>
            {
                propertyGrid.SelectedObject = null;
                dockManager.ActiveDocument = null;
                OnHelpRequested(new HelpEventArgs(new Point(dockManager.Left, dockManager.Top)));
                statusStrip.TabStop = false;
                nCommandBarsManager1.Enabled = false;
            });

            // The help file is looked up in the application's base directory, under the name that
            // the current brand supplies.
            helpProvider.HelpNamespace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                Brand.Current.GetHelpFileName());

            HelpRequested += Form1_HelpRequested;

            // Event subscriptions come last, after every object their handlers touch (_presenter,
            // _watchPanel, the status panels) has been created.
            _device.CurrentConnectionNameChanged += UpdateStatusPanelPort;
            _presenter.UpdatesStatusPanelShowing += UpdateStatusPanelUpdates;
            _presenter.SimulatorTimeCycleChanged += OnCycleTimeChanged;

            _presenter.DocumentAdded += Form1_DocumentChanged;

            _presenter.WatchPanelVisibleChanged += OnPresenterWatchPanelVisibleChanged;
            _presenter.ProjectDeviceDescriptionChanged += OnPresenterProjectDeviceDescriptionChanged;
            _watchPanel.Closed += WatchPanel_VisibleChanged;
            propertyGrid.Site = new InfrastructureLayer.PresentationLayer.PropertyGrid.PropertyPanelSite(projectSettingsModelRepo);
        }

        /// <summary>
        /// An async void handler. The try block covers only target and add-on loading, so
        /// exceptions from the later awaits are not caught here.
        /// </summary>
        private async void OnLoadForm(object sender, EventArgs e)
        {
            if (_commandLineParser.IsHide())
                Hide();

            ProgramRelayFBD.DomainLayer.ConfigApplication conf = ProgramRelayFBD.DomainLayer.ConfigApplication.Instance;

            // Popup notifications are bounded by the working area of the screen that holds this
            // window. Reading Handle needs the window handle to exist.
            messageTool = new PopupNotifyService(Screen.FromHandle(Handle).WorkingArea);
            // Created here and filled by OnPresenterProjectDeviceDescriptionChanged through
            // TableAddressModbus.
            tableAddressModbus = new Dictionary<StorageType, IList<AddressOutside>>();

            Text = Brand.Current.AppTitle;

            #region Загрузка и установка вида

            // The skin is read from an embedded XML resource. If it fails to load, an
            // InvalidOperationException is thrown with the resource name. The palette is adjusted
            // after loading and the skin is then applied through the global skin manager.
            NSkin skin = new NSkin();
            const string skinXmlFile = "ProgramRelayFBD.NevronJalmenexStyle.xml";
            using (Stream stream = typeof(Form1).Assembly.GetManifestResourceStream(skinXmlFile))
            {
                if (!skin.Load(stream))
                    throw new InvalidOperationException(string.Format(ProgramRelayFBD.Properties.Resources.SkinWasNotLoaded, skinXmlFile));
                skin.Palette.ControlDark = Color.FromArgb(255, 251, 251, 251); //цвет полосы заголовка
            }
            NSkinManager.Instance.Skin = skin;
            #endregion

            // The variables list is built now because the presenter's VariablesPanelPresenter is
            // available.
            _variablesPanel.Controls.Add(new VariablesList(_presenter.VariablesPanelPresenter));

            conf.RecentUpdate(this);

            propertyGrid.TextChanged += propertyGrid_TextChanged;

            NativeMethods.ResizeDescriptionArea(propertyGrid, 4);

            // Documents are closed before the close and activation handlers are attached, so those
            // handlers do not fire for this cleanup.
            dockManager.DocumentManager.CloseAllDocuments();
            dockManager.DocumentManager.DocumentClosed += DocumentManager_DocumentClosed;
            dockManager.DocumentManager.DocumentClosing += DocumentManager_DocumentClosing;
            dockManager.DocumentManager.ActiveDocumentChanged += DocumentManager_ActiveDocumentChanged;
            //нужно делать после закрытия всех документов
            _helloFormPresenter.SetTextAction(ProgramRelayFBD.Properties.Resources.String247);

            // The wait cursor covers target loading and status panel setup.
            using (new WaitCursor(this))
            {
                try
                {
                    // The form stays disabled while targets load on the thread pool, and the
                    // finally block turns it back on whether loading succeeds or fails.
                    Enabled = false;
                    await Task.Run(() => _presenter.LoadTargets());

                    IList<NCommand> commands = await _presenter.GetAddOnsCommand()
                        .WithAggregatedExceptions();
                    // Add-on commands are appended only when the presenter returns a list. A null
                    // result leaves the group as it is.
                    if (commands != null)
                        _pluginsGroupCommand.Commands.AddRange(commands.ToArray());
                }
                catch (DeviceDescriptionException exc)
                {
                    SetExclamationMessage(exc.Message);
                }
                catch (ReflectionTypeLoadException)
                {
                    SetExclamationMessage(string.Format(ProgramRelayFBD.Properties.Resources.AddonsAreNotLoaded, Brand.Current.AppTitle));
                }
                catch (AggregateException aggEx)
                {
                    SetExclamationMessage(aggEx.GetBaseException().Message);
                }
                catch (UnauthorizedAccessException unauthEx)
                {
                    SetExclamationMessage(unauthEx.Message);
                }
                finally
                {
                    Enabled = true;
                }

                // The panel state is a fixed value. Each of the five panels checked below is
                // hidden only when its flag is missing from it. The retain panels are not checked
                // here.
                stateStatusPanels = (VisibledStatusPanel) Enum.ToObject(typeof(VisibledStatusPanel), 4095);
                // Layout is suspended so that hiding several panels triggers a single relayout.
                stripTableLayoutPanel.SuspendLayout();

                if ((stateStatusPanels & VisibledStatusPanel.Ram) == 0)
                    HideStatusPanel(statusPanelRAM, false);
                if ((stateStatusPanels & VisibledStatusPanel.Rom) == 0)
                    HideStatusPanel(statusPanelROM, false);
                if ((stateStatusPanels & VisibledStatusPanel.Stack) == 0)
                    HideStatusPanel(statusPanelStack, false);
                if ((stateStatusPanels & VisibledStatusPanel.Variable) == 0)
                    HideStatusPanel(statusPanelVariable, false);
                if ((stateStatusPanels & VisibledStatusPanel.FunctionalBlock) == 0)
                    HideStatusPanel(statusPanelFB, false);

                stripTableLayoutPanel.ResumeLayout();
            }


            SetStyleViewLibrary();

            #region Контекстное меню полосок состояния

            this.ColorBackgroundValue = new ValuePropertyColor(ProgramRelayFBD.DomainLayer.ConfigApplication.Instance.ColorBackgroundValue);

            // One colour command is created per status panel: RAM, ROM, retain, system retain,
            // stack, variables and function blocks. Each click goes to OnStatusPanelClick.
            NCommand command = _presenter.CreateProgressBasColorCommand(ProgramRelayFBD.Properties.Resources.String7, statusPanelRAM);
            command.Click += OnStatusPanelClick;
            commandStatusPanels.Commands.Add(command);

            command = _presenter.CreateProgressBasColorCommand(ProgramRelayFBD.Properties.Resources.String5, statusPanelROM);
            command.Click += OnStatusPanelClick;
            commandStatusPanels.Commands.Add(command);

            command = _presenter.CreateProgressBasColorCommand(ProgramRelayFBD.Properties.Resources.String291, statusPanelRetain);
            command.Click += OnStatusPanelClick;
            commandStatusPanels.Commands.Add(command);

            command = _presenter.CreateProgressBasColorCommand(ProgramRelayFBD.Properties.Resources.SystemRetainCommandText, statusPanelSystemRetain);
            command.Click += OnStatusPanelClick;
            commandStatusPanels.Commands.Add(command);

            command = _presenter.CreateProgressBasColorCommand(ProgramRelayFBD.Properties.Resources.String230, statusPanelStack);
            command.Click += OnStatusPanelClick;
            commandStatusPanels.Commands.Add(command);

            command = _presenter.CreateProgressBasColorCommand(ProgramRelayFBD.Properties.Resources.Variables, statusPanelVariable);
            command.Click += OnStatusPanelClick;
            commandStatusPanels.Commands.Add(command);

            command = _presenter.CreateProgressBasColorCommand(ProgramRelayFBD.Properties.Resources.String488, statusPanelFB);
            command.Click += OnStatusPanelClick;
            commandStatusPanels.Commands.Add(command);

            // Takes a copy of the commands in the collection at this moment, so the cleanup
            // unsubscribes exactly these even if the collection changes later.
            var commandsToDisposed = new List<NCommand>(commandStatusPanels.Commands.ToArray());
            commandStatusPanels.Popup += CommandStatusPanels_Popup;
            Managers.DisposedComponent.Register(commandStatusPanels, () =>
            {
                commandStatusPanels.Popup -= CommandStatusPanels_Popup;
                commandsToDisposed.ForEach((item) => item.Click -= OnStatusPanelClick);
            });
            #endregion

            _helloFormPresenter.EndLoadForm();

            // The View menu gets the panel commands from CreatePanelCommands in place of its
            // current commands.
            _panelCommandsController.ReplaceCommands(viewCommand.Commands, CreatePanelCommands());

            // The command-line actions run only after the UI is loaded. The update check and
            // device discovery follow them.
            await _commandLineParser.ExecuteLoadedUiCommands()
                .WithAggregatedExceptions();

            _presenter.CheckUpdates(this);
            _presenter.BeginDiscoveringDevices(null);
        }

        /// <summary>
        /// Runs when the project's device description changes. It freezes the float command
        /// according to CanFloat and the new-configuration command according to whether
        /// ModulesCount is above zero. It then rebuilds the Modbus address table from scratch.
        /// </summary>
        private void OnPresenterProjectDeviceDescriptionChanged(object sender, EventArgs e)
        {
            DeviceDescription deviceDescription = _presenter.GetDeviceDescription();

            _updateToolbarService
                .FreezeCommandContextState(menuToFloat, (deviceDescription).CanFloat);
            _updateToolbarService
                .FreezeCommandContextState(menuNewConfig, (deviceDescription).ModulesCount > 0);

            Architecture arch = deviceDescription.Architecture;

            // The table is cleared first, so storages with no Modbus values end up with no entry
            // at all.
            TableAddressModbus.Clear();

            using (new WaitCursor(this))
            {
                StorageDescription storage;
                foreach (var arg in arch.StorageDescriptions)
                {
                    storage = arg;
                    if (storage.modbusValues.Count > 0)
                    {
                        var list = new List<AddressOutside>();
                        // Each Modbus value appends its generated addresses to one shared list for
                        // its storage. If two storages share a storage type, the later one
                        // overwrites the earlier one's entry.
                        storage.modbusValues.ForEach(item =>
                                                     item.Generation(item.Count, list, storage.StorageType));
                        TableAddressModbus[storage.StorageType] = list;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the panel has no registered command. Otherwise the command runs only
        /// if CanExecute allows it.
        /// </summary>
        private void ExcecuteStatusBarCommand(Control panel)
        {
            ActionCommandEx command;
            if (!_clickableStatusPanels.TryGetValue(panel, out command))
                return;

            if (command.CanExecute())
                command.Execute();
        }

        private void OnPluginDialogCommand(object sender, CommandEventArgs e)
        {
            // A restart is offered only when the plugin dialog reports that one is allowed.
            bool allowRestart = Presenter.PluginManager.ShowDialog();
            if (allowRestart &&
                MessageBoxEx.Show(string.Format(ProgramRelayFBD.Properties.Resources.RestartAppOnSettingsChangesTemplate,
                    Brand.Current.AppTitle),
                    string.Format(ProgramRelayFBD.Properties.Resources.RestartTitleTemplate, Brand.Current.AppTitle),
                    MessageBoxButtons.YesNo,
                    OwenSystemImages.Information, this) == DialogResult.Yes)
            {
                // The restart is attached to FormClosed, so it happens only once the window has
                // actually closed. If closing is cancelled, no restart happens.
                FormClosed += delegate
                {
                    Application.Restart();
                };

                Close();
            }
        }

        /// <summary>
        /// An iterator, so its body runs only when the sequence is enumerated. It yields the
        /// library, properties and variables panel commands, each starting checked, with Click
        /// going to OnShowPanel and QueryUIState to OnStatePanel. These are followed by any
        /// commands from the visualization module and, last, the reset-layout command.
        /// </summary>
        private IEnumerable<NCommand> CreatePanelCommands()
        {
            var libPanelCmd = new NCommand {Checked = true, Properties = {Text = ProgramRelayFBD.Properties.Resources.String540}};
            libPanelCmd.Click += delegate { _presenter.OnShowPanel(libPanelCmd, panelLibrary); };
            libPanelCmd.QueryUIState += delegate { _presenter.OnStatePanel(libPanelCmd, panelLibrary); };

            yield return libPanelCmd;

            var propPanelCmd = new NCommand {Checked = true, Properties = {Text = ProgramRelayFBD.Properties.Resources.String555}};
            propPanelCmd.Click += delegate { _presenter.OnShowPanel(propPanelCmd, panelProperty); };
            propPanelCmd.QueryUIState += delegate { _presenter.OnStatePanel(propPanelCmd, panelProperty); };

            yield return propPanelCmd;

            var variablesPanelCmd = new NCommand {Checked = true, Properties = {Text = ProgramRelayFBD.Properties.Resources.VariablesPanel}};
            variablesPanelCmd.Click += delegate { _presenter.OnShowPanel(variablesPanelCmd, _variablesPanel); };
            variablesPanelCmd.QueryUIState += delegate { _presenter.OnStatePanel(variablesPanelCmd, _variablesPanel); };

            yield return variablesPanelCmd;

            var module = _presenter.VisualizationModule;
            // VisualizationModule is read during enumeration. Its commands are copied to an array
            // before they are yielded.
            if (module != null)
                foreach (var command in module.GetCommands(dockManager).ToArray())
                    yield return command;

            var resetLayotCmd = new NCommand { Properties = { Text = ProgramRelayFBD.Properties.Resources.ResetPanelLayot } };
            resetLayotCmd.Click += OnResetPanelsLayotClick;

            yield return resetLayotCmd;
        }


        private async void OnResetPanelsLayotClick(object sender, CommandEventArgs commandEventArgs)
        {
            // A confirmation is asked only when documents are open. Answering No leaves the layout
            // unchanged.
            if (dockManager.DocumentManager.Documents.Length != 0 &&
                MessageBoxEx.Show(ProgramRelayFBD.Properties.Resources.ShouldDoBeforeResetPanelsLayot, Brand.Current.AppTitle, MessageBoxButtons.YesNo,
                    OwenSystemImages.Exclamation, this) == DialogResult.No)
                return;

            try
            {
                await ResetLayotPanelsAsync();
            }
            catch (Exception ex)
            {
                // Any failure during the reset is shown as the full exception text rather than
                // rethrown.
                MessageBoxEx.Show(ex.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, this);
            }
        }

        private async Task ResetLayotPanelsAsync()
        {
            // The dock layout is reset only after every document has closed. When
            // CloseAllDocuments returns false, nothing is reset.
            if (!await CloseAllDocuments())
                return;

            _presenter.MainFrameFacade.ResetDockLayout();
        }
    }
}
